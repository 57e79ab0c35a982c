/*
 * Resolves and configures the stream of one ONVIF media profile for the base RTSP streamer. The
 * profile given at construction is passed to the Onvif helper for the stream URI lookup, stream
 * configuration and resolution changes. URI resolution picks a transport from the connection's
 * HTTPS flag and the requested protocol format, then may move the device's address onto the
 * connection host and port.
 */
using PluginLoader;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Metadata;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifMediaRtspStreamer : OnvifMediaBaseRtspStreamer
    {
        /// <summary>
        /// Every helper call in this class targets this profile, and it is set only once, at
        /// construction.
        /// </summary>
        private readonly ServiceReference1.Profile _profile;

        public OnvifMediaRtspStreamer(IImageStreamProvider imageModule, IMetadataChannel? metadataModule, Guid streamId, string streamTag, ServiceReference1.Profile profile, uint cameraProfileIndex) : base(imageModule, metadataModule, streamId, streamTag, cameraProfileIndex)
        {
            _profile = profile;
        }

        protected override async Task<Uri> GetStreamUri()
        {
            var helper = GetOnvifHelper();
            // This is null when the plugin settings are not a PluginSettings; UseHTTPS then counts
            // as false, and the host and port below keep their fallbacks.
            BaseConnectionSettings? connectionSettings = (_imageModule.PluginSettings as PluginSettings)?.DeviceSettings.ConnectionSettings;

            // HTTPS on the connection forces HTTP transport and an https stream address, whatever
            // format the stream asks for.
            bool forceHttps = (connectionSettings?.UseHTTPS ?? false) || (StreamSettings.ProtocolFormat == PluginProtocolFormat.HTTPS);
            // A protocol format with no entry in TransportProtocolTranslation falls back to RTSP.
            ServiceReference1.TransportProtocol protocol = forceHttps ? ServiceReference1.TransportProtocol.HTTP
                : OnvifHelper.TransportProtocolTranslation.GetValueOrDefault(
                StreamSettings.ProtocolFormat, ServiceReference1.TransportProtocol.RTSP);

            Uri streamUri = await helper.GetStreamUriMedia(_profile, protocol);

            if (forceHttps)
            {
                // Remap the device-supplied URI (which may contain an internal/private address)
                // onto the connection host so clients only need to reach the connection URL.
                streamUri = new UriBuilder(streamUri)
                {
                    Scheme = "https",
                    Host = connectionSettings?.Host ?? streamUri.Host,
                    Port = (int)(connectionSettings?.HTTPSPort ?? 443u),
                }.Uri;
            }
            else if (StreamSettings.ProtocolFormat == PluginProtocolFormat.TCP)
            {
                // Remap the device-supplied URI (which may contain an internal/private address)
                // onto the connection host.
                streamUri = new UriBuilder(streamUri)
                {
                    Scheme = "rtsp",
                    Host = connectionSettings?.Host ?? streamUri.Host,
                    Port = (int)(connectionSettings?.RTSPPort ?? 554u),
                }.Uri;
            }

            return streamUri;
        }

        protected override void ConfigureStream(IStreamSettings streamSettings, Guid moduleId, ImageResolution requestedResolution, uint? frameDistanceInMilliseconds, float? qualityLevel)
        {
            var helper = GetOnvifHelper();
            helper.ConfigureStream(streamSettings, _profile, moduleId, requestedResolution, frameDistanceInMilliseconds, qualityLevel);
        }

        protected override void SetImageResolution(ImageResolution resolution)
        {
            // The current StreamSettings go with the profile so the helper can apply the new
            // resolution against them.
            GetOnvifHelper().SetImageResolution(_profile, resolution, StreamSettings);
        }
    }
}
