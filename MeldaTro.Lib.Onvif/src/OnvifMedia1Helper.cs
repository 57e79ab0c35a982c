/*
 * Adapts the version 1 media client held in _media to IOnvifMediaHelper, turning each device
 * response into the library's own records. Every method awaits one client call and replaces null
 * responses or members with a default: an empty list, false, 1, or an empty string passed to the
 * Uri constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifMedia1Helper : IOnvifMediaHelper
    {
        private ServiceReference1.MediaClient _media;

        public OnvifMedia1Helper(ServiceReference1.MediaClient media)
        {
            _media = media;
        }

        public async Task<List<OnvifVideoProfile>> GetProfilesAsync()
        {
            var response = await _media.GetProfilesAsync();
            // A null profile still produces a record, with all five tokens null; a null response
            // or Profiles array gives an empty list.
            return response?.Profiles?.Select(p => new OnvifVideoProfile(
                p?.token,
                p?.VideoSourceConfiguration?.SourceToken,
                p?.VideoSourceConfiguration?.token,
                p?.VideoEncoderConfiguration?.token,
                p?.PTZConfiguration?.NodeToken)).ToList() ?? new();
        }

        public async Task<List<OnvifVideoSource>> GetVideoSourcesAsync()
        {
            var response = await _media.GetVideoSourcesAsync();
            // Null tokens are dropped and OfType narrows the type to non-null string; Distinct
            // then compares ordinally, so ["vs1", null, "vs1", "VS1"] becomes two sources, "vs1"
            // and "VS1".
            return response?.VideoSources?.Select(vs => vs?.token).Where(token => token is not null)
                .OfType<string>().Distinct().Select(token => new OnvifVideoSource(token)).ToList() ?? new();
        }

        public async Task<Uri> GetStreamUriAsync(MeldaTro.Api.Enums.PluginProtocolFormat protocolFormat, string profileToken)
        {
            // Unicast RTP is always requested; the transport comes from the shared translation
            // table, and a format missing from that table falls back to RTSP.
            var request = new ServiceReference1.StreamSetup()
            {
                Stream = ServiceReference1.StreamType.RTPUnicast,
                Transport = new()
                {
                    Protocol = OnvifHelper.TransportProtocolTranslation.GetValueOrDefault(
                        protocolFormat, ServiceReference1.TransportProtocol.RTSP)
                }
            };
            return new Uri((await _media.GetStreamUriAsync(request, profileToken))?.Uri ?? string.Empty);
        }

        public async Task<OnvifCapabilities> GetServiceCapabilitiesAsync()
        {
            // A missing response or SnapshotUri flag reports no snapshot support.
            return new(SnapshotUri: (await _media.GetServiceCapabilitiesAsync())?.SnapshotUri ?? false);
        }

        public async Task<Uri> GetSnapshotUriAsync(string profileToken)
        {
            return new Uri((await _media.GetSnapshotUriAsync(profileToken))?.Uri ?? string.Empty);
        }

        public async Task<List<PluginLoader.ImageResolution>> GetResolutionsAvailableAsync(string encoderToken, string profileToken)
        {
            List<PluginLoader.ImageResolution> resolutions = new();

            // Only the H264 options are read, so a device that offers other encodings but no H264
            // block yields an empty list.
            foreach (var r in (await _media.GetVideoEncoderConfigurationOptionsAsync(encoderToken, profileToken))?.H264?.ResolutionsAvailable ?? Array.Empty<ServiceReference1.VideoResolution>())
            {
                // Null entries in the resolution array are skipped rather than added as zero
                // sizes.
                if (r != null)
                {
                    resolutions.Add(new PluginLoader.ImageResolution
                    {
                        Width = r.Width,
                        Height = r.Height
                    });
                }
            }

            return resolutions;
        }

        public async Task<int> GetGuaranteedNumberOfVideoEncoderInstancesAsync(string sourceConfigToken)
        {
            // When the response is null or has no TotalNumber, one encoder instance is assumed.
            return (await _media.GetGuaranteedNumberOfVideoEncoderInstancesAsync(new()
            {
                ConfigurationToken = sourceConfigToken
            }))?.TotalNumber ?? 1;
        }
    }
}
