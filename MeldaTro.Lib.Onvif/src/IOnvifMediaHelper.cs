/*
 * Declares the media operations that both media service versions (the 1 and 2 helpers) implement,
 * so callers can read profiles, sources, stream and snapshot URIs, resolutions and encoder limits
 * without knowing which service version the device uses.
 */
using System;
using System.Collections.Generic;

namespace MeldaTro.Lib.Onvif
{
    public interface IOnvifMediaHelper
    {
        public Task<List<OnvifVideoProfile>> GetProfilesAsync();
        public Task<List<OnvifVideoSource>> GetVideoSourcesAsync();
        public Task<Uri> GetStreamUriAsync(MeldaTro.Api.Enums.PluginProtocolFormat protocolFormat, string profileToken);
        public Task<OnvifCapabilities> GetServiceCapabilitiesAsync();
        public Task<Uri> GetSnapshotUriAsync(string profileToken);
        public  Task<List<PluginLoader.ImageResolution>> GetResolutionsAvailableAsync(string encoderToken, string profileToken);
        public Task<int> GetGuaranteedNumberOfVideoEncoderInstancesAsync(string sourceConfigToken);
    }
}
