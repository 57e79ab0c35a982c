/*
 * Builds the micro-UI configuration by listing, for each connected plugin loader, every plugin
 * type that ships a UI app. Loaders come from IPluginLoaderService, and each qualifying type
 * becomes one provider entry whose URL is built on this request's scheme and host.
 */
using System.Collections.Generic;
using System.Linq;
using Alvezo.Apis.MicroUiConfig;
using GHub.Identity.Api.Filters;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using RemotePluginGateway.API.Service;

namespace RemotePluginGateway.Controllers;

[AuthorizePermission("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", PermissionType.Api)]
public class MuiApiController : IMuiController
{
    private readonly HttpContext _httpContext;
    private readonly IPluginLoaderService _pluginLoaderService;

    public MuiApiController(IHttpContextAccessor contextAccessor, IPluginLoaderService pluginLoaderService)
    {
        // Substitutes a fresh DefaultHttpContext when the accessor has none, so the field is never
        // null.
        _httpContext = contextAccessor.HttpContext ?? new DefaultHttpContext();
        _pluginLoaderService = pluginLoaderService;
    }

    public async Task<GetConfigResult> GetConfigAsync(CancellationToken cancellationToken = default)
    {
        var providerConfigs = new List<PluginProviderConfig>();
        HttpRequest req = _httpContext.Request;
        // Snapshots the async sequence of connected loaders into an array before iterating over
        // it.
        PluginLoaderInfo[] pluginLoaders =
            await _pluginLoaderService.ConnectedPluginLoaders.ToArrayAsync();
        foreach (PluginLoaderInfo pluginLoader in pluginLoaders)
        {
            foreach (var pluginType in pluginLoader.PluginTypes.Values.ToArray())
            {
                // Types whose UiApp is null, empty or whitespace have no UI and are skipped.
                if (!string.IsNullOrWhiteSpace(pluginType.UiApp))
                {
                    // The URL path has the shape /plugin-loader/{loader Id}/files/{UiApp}/ under
                    // the caller's scheme and host.
                    providerConfigs.Add(new PluginProviderConfig()
                    {
                        Url = UriHelper.BuildAbsolute(req.Scheme, req.Host, path: "/plugin-loader/" + pluginLoader.Id + "/files/" + pluginType.UiApp + "/"),
                        ExposedPlugins = new List<ExposedPlugin>()
                        {
                            new()
                            {
                                // Each provider exposes exactly one plugin, built from the type's
                                // display name, UI module and UI component.
                                Name = pluginType.DisplayName,
                                MfModule = pluginType.UiModule,
                                Component = pluginType.UiComponent,
                            },
                        }
                    });
                }
            }
        }

        return GetConfigResult.MuiConfig(providerConfigs);
    }
}
