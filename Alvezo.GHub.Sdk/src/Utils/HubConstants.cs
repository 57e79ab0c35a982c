using System.Text.Json;

namespace Alvezo.GHub.Sdk.Utils
{
    public static class HubConstants
    {
        public static class Attributes
        {
            /// <summary>
            /// DNS name or IP address of the camera
            /// </summary>
            public const string DNSNameOrIP = "DNSNameOrIP";

            /// <summary>
            /// Port to connect to the camera
            /// </summary>
            /// <remarks>There can be multiple ports as comma-separated values</remarks>
            public const string Port = "Port";

            /// <summary>
            /// Full camera URI used by single channel
            /// </summary>
            /// <remarks>
            /// Example: rtsp://127.0.0.1:1234/profile0
            /// </remarks>
            public const string RtspUri = "RtspUri";

            /// <summary>
            /// Attribute key holding a media channel's global identifier.
            /// </summary>
            public const string GlobalMediaChannelId = "GlobalMediaChannelId";

            /// <summary>
            /// Property that allows to identify the type of a resource faster. TypeName
            /// is also used on the client side to choose matching icons for displaying
            /// resources and to select alarm actions.
            /// <remarks>
            /// Example: IPCamera, FIPSwitch, DVIA, IOUnit, AnalyticAlgorithm.
            /// </remarks>
            /// </summary>
            public const string TypeName = "TypeName";

            /// <summary>
            /// Attribute key holding a loader identifier.
            /// </summary>
            public const string LoaderId = "LoaderId";
        }

        public static class Token
        {
            /// <summary>
            /// Name under which the service appears in a token.
            /// </summary>
            public const string ServiceName = "Service";
        }

        public static class Cookie
        {
            /// <summary>
            /// Cookie names; changing either string breaks matching with values already stored in
            /// clients.
            /// </summary>
            public const string ServiceId = "service-id";
            public const string Authorization = "Authorization";
        }
        
    }
}
