/*
 * Contract for plugins. Deleting a list of Guids returns All, Some<Guid> or None, and plugins can
 * be read by loader or by id. A single add returns AddPluginResult with cases PluginDto,
 * OverflowError, NotFound, Unknown and Unavailable. A bulk add returns the created DTOs together
 * with error DTOs.
 */
using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.Api.Results;
using RemotePluginGateway.API.Util;
using Alvezo.Apis.RemotePluginManagement;

namespace RemotePluginGateway.API.Service;

public interface IPluginService
{
    Task<OneOf<All, Some<Guid>, None>> DeletePlugin(IList<Guid> guids);
    /// <summary>
    /// The loader id is nullable here.
    /// </summary>
    Task<OneOf<IEnumerable<PluginDto>, NotFound>> GetPluginByLoader(Guid? loader);
    Task<OneOf<PluginDto, NotFound>> GetPluginByPluginId(Guid pluginId);
    Task<AddPluginResult> AddPlugin(Guid pluginLoaderId, string factoryName, string displayName);
    Task<(List<PluginDto> Created, List<ErrorResponseDto> Errors)> AddPluginBulk(List<PluginBulkCreateItemDto> plugins);
}
