/*
 * Reports the connected plugin loaders and the plugin types each one offers, converting the
 * service's loader records into API DTOs with ToApiPluginLoader and ToApiPluginType.
 */
using Alvezo.Apis.RemotePluginManagement;
using GHub.Identity.Api.Filters;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

[AuthorizePermission("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", PermissionType.Api)]
public class PluginLoadersApiController : IPluginLoadersController
{
    private readonly IPluginLoaderService _pluginLoaderService;

    public PluginLoadersApiController(IPluginLoaderService pluginLoaderService)
    {
        _pluginLoaderService = pluginLoaderService;
    }

    public async Task<GetConnectedPluginLoadersResult> GetConnectedPluginLoadersAsync(
        CancellationToken cancellationToken = default)
    {
        // Projects the async sequence of connected loaders to DTOs and collects them, passing the
        // cancellation token through.
        var pluginLoaders = await _pluginLoaderService
            .ConnectedPluginLoaders
            .Select(e => e.ToApiPluginLoader())
            .ToListAsync(cancellationToken);

        return GetConnectedPluginLoadersResult.OK(pluginLoaders);
    }

    public async Task<GetPluginLoaderPluginTypesResult> GetPluginLoaderPluginTypesAsync(Guid id,
        CancellationToken cancellationToken = default)
    {
        // A null result means no connected loader has this id.
        PluginLoaderInfo? loaderInfo = await _pluginLoaderService.GetConnectedPluginLoaderInfo(id);
        if (loaderInfo != null)
        {
            // The loader's Id is passed to each conversion, so every type DTO carries the loader
            // it belongs to.
            List<PluginTypeDto> pluginTypes = loaderInfo.PluginTypes.Values
                .Select(rpi => rpi.ToApiPluginType(loaderInfo.Id))
                .ToList();
            return GetPluginLoaderPluginTypesResult.OK(pluginTypes);
        }

        // Reached only when the loader lookup returned null.
        return GetPluginLoaderPluginTypesResult.PluginLoaderNotFound(
            ErrorStatusDto.PluginLoaderNotFoundError.ToErrorResponse());
    }
}
