/*
 * Declares asynchronous queries that read media details from an ONVIF device, such as profiles,
 * sources, URIs, capabilities and encoder limits, mostly selected by string tokens.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PluginLoader;
using MeldaTro.Api.Enums;

namespace MeldaTro.Lib.Onvif
{
    public interface IOnvifMediaHelper
    {
        Task<List<OnvifVideoProfile>> GetProfilesAsync();
        Task<List<OnvifVideoSource>> GetVideoSourcesAsync();
        /// <summary>
        /// The protocol format picks which kind of stream URI is requested for the given profile
        /// token.
        /// </summary>
        Task<Uri> GetStreamUriAsync(PluginProtocolFormat protocolFormat, string profileToken);
        Task<OnvifCapabilities> GetServiceCapabilitiesAsync();
        Task<Uri> GetSnapshotUriAsync(string profileToken);
        Task<List<ImageResolution>> GetResolutionsAvailableAsync(string encoderToken, string profileToken);
        Task<int> GetGuaranteedNumberOfVideoEncoderInstancesAsync(string sourceConfigToken);

    }
}
