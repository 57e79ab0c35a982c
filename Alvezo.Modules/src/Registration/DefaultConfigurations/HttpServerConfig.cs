/*
 * Options type bound to the HttpServer configuration section, currently holding only CORS
 * settings. Each named entry in Policies describes allowed origins, methods and headers.
 */
namespace Alvezo.Modules.Registration.DefaultConfigurations;

using System.Collections.Generic;

public class HttpServerConfig {
    public const string RootKey = "HttpServer";

    public class CorsConfig {
        public bool Enable { get; set; }
        public bool AllowAllInDevelopment { get; set; }
        public bool AllowAllInRelease { get; set; }

        public class PolicyConfig {
            /// <summary>
            /// Get-only with an initial list, so binding fills this list rather than replacing it.
            /// </summary>
            public List<string> AllowOrigin { get; } = new();
            /// <summary>
            /// Nullable so a missing setting (null) can be told apart from an explicit false.
            /// </summary>
            public bool? AllowAnyOrigin { get; set; }
            public List<string> AllowMethod { get; } = new();
            public bool? AllowAnyMethod { get; set; }
            public List<string> AllowHeader { get; } = new();
            public bool? AllowAnyHeader { get; set;}

        }

        /// <summary>
        /// Keyed by policy name.
        /// </summary>
        public Dictionary<string, PolicyConfig> Policies { get; } = new();
    }

    public CorsConfig Cors { get; set; } = new();
}
