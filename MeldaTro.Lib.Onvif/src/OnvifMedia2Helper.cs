/*
 * Adapts the version 2 media client held in _media2 to IOnvifMediaHelper, with the same
 * null-to-default handling as the version 1 helper. Version 2 groups a profile's settings under
 * Configurations, lists sources only through their configurations, and reports encoder options as
 * one entry per encoding, so several methods reshape the data differently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifMedia2Helper : IOnvifMediaHelper
    {
        private ServiceReference1.Media2Client _media2;

        public OnvifMedia2Helper(ServiceReference1.Media2Client media2)
        {
            _media2 = media2;
        }

        public async Task<List<OnvifVideoProfile>> GetProfilesAsync()
        {
            // No single profile token is given; the "All" type asks the device to include every
            // configuration, which the mapping below reads from Configurations.
            var response = await _media2.GetProfilesAsync(null, new string[]{"All"});
            return response?.Profiles?.Select(p => new OnvifVideoProfile(
                p?.token,
                p?.Configurations?.VideoSource?.SourceToken,
                p?.Configurations?.VideoSource?.token,
                p?.Configurations?.VideoEncoder?.token,
                p?.Configurations?.PTZ?.NodeToken)).ToList() ?? new();
        }

        public async Task<List<OnvifVideoSource>> GetVideoSourcesAsync()
        {
            var response = await _media2.GetVideoSourceConfigurationsAsync(null, null);
            // Sources are derived from video source configurations; several configurations can
            // name the same SourceToken, so Distinct keeps one source per token.
            return response?.Configurations?.Select(config => config?.SourceToken).Where(token => token is not null)
                .OfType<string>().Distinct().Select(token => new OnvifVideoSource(token)).ToList() ?? new();
        }

        public async Task<Uri> GetStreamUriAsync(MeldaTro.Api.Enums.PluginProtocolFormat protocolFormat, string profileToken)
        {
            // The format is first mapped to the version 1 protocol enum, with RTSP as fallback,
            // then converted to the version 2 protocol value.
            ServiceReference1.TransportProtocol protocol = OnvifHelper.TransportProtocolTranslation.GetValueOrDefault(
                                    protocolFormat, ServiceReference1.TransportProtocol.RTSP);

            var request = new ServiceReference1.GetStreamUriRequest()
            {
                ProfileToken = profileToken,
                Protocol = OnvifHelper.ToMedia2Protocol(protocol)
            };
            // The client is called through the Media2 interface so the overload that takes the
            // whole request object is used.
            return new Uri((await ((ServiceReference1.Media2)_media2).GetStreamUriAsync(request))?.Uri ?? string.Empty);
        }

        public async Task<OnvifCapabilities> GetServiceCapabilitiesAsync()
        {
            // A missing response or flag reports no snapshot support.
            return new(SnapshotUri: (await _media2.GetServiceCapabilitiesAsync())?.SnapshotUri ?? false);
        }

        public async Task<Uri> GetSnapshotUriAsync(string profileToken)
        {
            return new Uri((await _media2.GetSnapshotUriAsync(profileToken))?.Uri ?? string.Empty);
        }

        public async Task<List<PluginLoader.ImageResolution>> GetResolutionsAvailableAsync(string encoderToken, string profileToken)
        {
            List<PluginLoader.ImageResolution> resolutions = new();

            // Each option describes one encoding; all of them are read, unlike the version 1
            // helper, which reads only H264.
            foreach (var option in (await _media2.GetVideoEncoderConfigurationOptionsAsync(encoderToken, profileToken))?.Options ?? Array.Empty<ServiceReference1.VideoEncoder2ConfigurationOptions>())
            {
                // JPEG options are skipped, so options JPEG [640x480] and H264 [1920x1080,
                // 1280x720] yield just the two H264 sizes.
                if (option?.Encoding == "JPEG") continue;

                // Sizes are not merged across encodings: H264 and H265 both listing 1920x1080
                // gives two equal entries.
                foreach (var r in option?.ResolutionsAvailable ?? Array.Empty<ServiceReference1.VideoResolution2>())
                {
                    if (r != null)
                    {
                        resolutions.Add(new PluginLoader.ImageResolution
                        {
                            Width = r.Width,
                            Height = r.Height
                        });
                    }
                }
            }

            return resolutions;
        }

        public async Task<int> GetGuaranteedNumberOfVideoEncoderInstancesAsync(string sourceConfigToken)
        {
            // When the response is null or has no Total, one encoder instance is assumed.
            return (await _media2.GetVideoEncoderInstancesAsync(sourceConfigToken))?.Total ?? 1;
        }
    }
}
