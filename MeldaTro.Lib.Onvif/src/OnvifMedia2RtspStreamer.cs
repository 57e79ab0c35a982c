/*
 * Streams video for a camera through a Media2 profile. It asks the ONVIF helper for the profile's
 * stream URI, then may rewrite that URI's scheme, host and port from the plugin's connection
 * settings. Stream setup and resolution changes go to the same helper, always with the stored
 * profile.
 */
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Metadata;
using ServiceReference1;
using PluginLoader;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifMedia2RtspStreamer : OnvifMediaBaseRtspStreamer
    {
        /// <summary>
        /// The Media2 profile passed to every helper call here.
        /// </summary>
        private readonly MediaProfile _mediaProfile2;

        public OnvifMedia2RtspStreamer(IImageStreamProvider imageModule, IMetadataChannel? metadataModule, Guid streamId,
            string streamTag, MediaProfile mediaProfile2, uint cameraProfileIndex)
            : base(imageModule, metadataModule, streamId, streamTag, cameraProfileIndex)
        {
            _mediaProfile2 = mediaProfile2;
        }

        protected override async Task<Uri> GetStreamUri()
        {
            var onvifHelper = GetOnvifHelper();
            // Null when the plugin settings are not a PluginSettings; the URI rewrites then keep
            // the device-reported host and use the default ports.
            var connectionSettings = (_imageModule.PluginSettings as PluginSettings)?.DeviceSettings.ConnectionSettings;
            // The HTTPS format always forces the HTTPS path, even when UseHTTPS is off in
            // the connection settings.
            var useHttps = connectionSettings?.UseHTTPS == true || StreamSettings.ProtocolFormat == PluginProtocolFormat.HTTPS;
            // HTTPS streams ask the device for an HTTP transport URI, which is turned into https
            // below. Other formats map through the translation table, falling back to RTSP when
            // the format has no entry.
            var protocol = useHttps
                ? TransportProtocol.HTTP
                : OnvifHelper.TransportProtocolTranslation.GetValueOrDefault(StreamSettings.ProtocolFormat, TransportProtocol.RTSP);

            var url = await onvifHelper.GetStreamUriMedia2(_mediaProfile2, protocol).ConfigureAwait(false);

            if (useHttps)
            {
                // The device-reported host is replaced by the configured host, and the port
                // becomes HTTPSPort, or 443 without settings. Path and query are kept.
                url = new UriBuilder(url)
                {
                    Scheme = "https",
                    Host = connectionSettings?.Host ?? url.Host,
                    Port = (int)(connectionSettings?.HTTPSPort ?? 443)
                }.Uri;
            }
            else if (StreamSettings.ProtocolFormat == PluginProtocolFormat.TCP)
            {
                // The TCP format gets an rtsp URI on the configured host and RTSPPort, or 554
                // without settings. Any other format returns the device URI unchanged.
                url = new UriBuilder(url)
                {
                    Scheme = "rtsp",
                    Host = connectionSettings?.Host ?? url.Host,
                    Port = (int)(connectionSettings?.RTSPPort ?? 554)
                }.Uri;
            }

            return url;
        }

        protected override void ConfigureStream(IStreamSettings streamSettings, Guid moduleId,
            ImageResolution requestedResolution, uint? frameDistanceInMilliseconds, float? qualityLevel)
        {
            GetOnvifHelper().ConfigureStream(streamSettings, _mediaProfile2, moduleId, requestedResolution,
                frameDistanceInMilliseconds, qualityLevel);
        }

        protected override void SetImageResolution(ImageResolution resolution)
        {
            GetOnvifHelper().SetImageResolution(_mediaProfile2, resolution, StreamSettings);
        }
    }
}
