/*
 * Creates, lists and deletes remote plugins, each bound to a plugin loader that must currently be
 * connected. Creating one checks the loader and its plugin types, reserves a serial from the
 * serial provider, makes the display name unique, stores the record and, when the type allows
 * image modules, adds a default image module. The bulk path handles each distinct loader once and
 * collects per-item failures as error DTOs instead of stopping. Listing fills in plugin and loader
 * versions from the live loader info, so a disconnected loader yields empty version strings.
 * Deleting plugins also removes their modules.
 */
using System.Diagnostics.CodeAnalysis;
using RemotePluginGateway.API.Exceptions;
using RemotePluginGateway.API.Repository.Extensions;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;
using MeldaTro.Gateway.Api.Results;
using RemotePluginManagement = Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.Util;
using RemotePluginGateway.API.Util;

namespace RemotePluginGateway.Service;

/// <summary>
/// Holds no state of its own beyond the injected services; every call reads the plugins repository
/// afresh from the data service.
/// </summary>
public class PluginService(
    IDataService dataService,
    IPluginSerialProvider serialProvider,
    IPluginLoaderService pluginLoaderService,
    IModulesService modulesService) : IPluginService
{
    private readonly IDataService _dataService = dataService;
    private readonly IPluginSerialProvider _serialProvider = serialProvider;
    private readonly IPluginLoaderService _pluginLoaderService = pluginLoaderService;
    private readonly IModulesService _modulesService = modulesService;

    /// <summary>
    /// Returns NotFound when the loader is not connected, and Unknown when typeName is not a key of
    /// the loader's plugin types.
    /// </summary>
    public async Task<AddPluginResult> AddPlugin(Guid pluginLoaderId, string typeName, string displayName)
    {
        var loader = await _pluginLoaderService.GetConnectedPluginLoaderInfo(pluginLoaderId);

        if (loader is null)
        {
            return new NotFound();
        }

        if (!loader.PluginTypes.TryGetValue(typeName, out var pluginType))
        {
            return new Unknown();
        }

        // The serial lookup has three outcomes: a serial creates the plugin, NotFound means no
        // serial is left and becomes an OverflowError carrying the type's MaxInstances, and
        // Unavailable is passed through unchanged.
        return await (await _serialProvider.TryFindNextSerialAsync(pluginLoaderId, typeName))
            .Match(
                async serial =>
                {
                    var pluginsRepo = _dataService.PluginsRepository;

                    // If the displayName is not set, use the pluginType's displayName
                    if (string.IsNullOrWhiteSpace(displayName))
                    {
                        // A blank or whitespace-only name falls back to the type's display name
                        // before uniqueness is applied, so the fallback can be suffixed too.
                        displayName = pluginType.DisplayName;
                    }

                    // Check if the displayName is unique
                    displayName = DisplayNameUtil.GetUniquePluginDisplayName(pluginsRepo, displayName);

                    var (plugin, imageModule) = await CreateNewPlugin(loader, pluginType, serial, displayName);

                    return (AddPluginResult) plugin;
                },
                notFound => Task.FromResult((AddPluginResult) new OverflowError(pluginType.Channels.MaxInstances)),
                unavailable => Task.FromResult((AddPluginResult) unavailable)
            );
    }

    /// <summary>
    /// Returns the created plugins and a list of errors together, so partial success is normal.
    /// Items are grouped by loader id, and the free serials are fetched once per loader.
    /// </summary>
    public async Task<(List<RemotePluginManagement.PluginDto>, List<RemotePluginManagement.ErrorResponseDto>)>
        AddPluginBulk(List<RemotePluginManagement.PluginBulkCreateItemDto> plugins)
    {
        var pluginsRepo = _dataService.PluginsRepository;

        var notFoundLoaders = new List<Guid>();
        var unavailableLoaders = new List<Guid>();
        var errors = new List<RemotePluginManagement.ErrorResponseDto>();
        var createdPlugins = new List<RemotePluginManagement.PluginDto>();

        // Distinct keeps each loader from being looked up and its serials fetched more than once
        // when several items share it.
        foreach (var pluginLoaderId in plugins.Select(p => p.PluginLoaderId).Distinct())
        {
            var loader = await _pluginLoaderService.GetConnectedPluginLoaderInfo(pluginLoaderId);

            if (loader is null)
            {
                notFoundLoaders.Add(pluginLoaderId);
                continue;
            }

            var result = await _serialProvider.GetFreeSerialsAsync(pluginLoaderId);

            await result.Match(
                async serials =>
                {
                    var freeSerials = new HashSet<string>();
                    // A local copy of the free serials; removing each used one stops two items in
                    // the same request from getting the same serial.
                    var remainingSerials = serials.ToHashSet();
                    var remainingSlots = new Dictionary<string, int>();

                    foreach (var plugin in plugins.Where(p => p.PluginLoaderId == pluginLoaderId))
                    {
                        // Unlike AddPlugin, the item's Type is matched against each plugin type's
                        // DisplayName, not against the dictionary key.
                        var (_, pluginType) =
                            loader.PluginTypes.FirstOrDefault(t => t.Value.DisplayName == plugin.Type);

                        // If the plugin type is not found in the PluginLoader
                        if (pluginType is null)
                        {
                            // Collects item types that the loader does not offer; each distinct
                            // type later yields one UNKNOWN error for this loader.
                            freeSerials.Add(plugin.Type);
                            continue;
                        }

                        string displayName = DisplayNameUtil.GetUniquePluginDisplayName(pluginsRepo,
                            string.IsNullOrWhiteSpace(plugin.Name) ? pluginType.DisplayName : plugin.Name);

                        // A serial belongs to a type when it starts with the loader id in "D"
                        // format, an underscore and the factory name. With three free serials for
                        // one type and four items of it, the fourth finds none.
                        var serial = remainingSerials.FirstOrDefault(s =>
                            s.StartsWith($"{pluginLoaderId:D}_{pluginType.FactoryName}"));
                        if (serial is null)
                        {
                            // Keyed by item type, so repeated overflows for one type give a single
                            // OVERFLOW error that reports MaxInstances.
                            remainingSlots[plugin.Type] = pluginType.Channels.MaxInstances;
                            continue;
                        }

                        remainingSerials.Remove(serial);

                        (var newPlugin, var imageModule) =
                            await CreateNewPlugin(loader, pluginType, serial, displayName);

                        // Sets the image module to the channel settings
                        if (imageModule is not null)
                        {
                            // Only the first channel settings entry is linked to the new image
                            // module, and only when the request carries one.
                            var channelSettings = plugin.Settings.ChannelSettings.FirstOrDefault();
                            if (channelSettings is not null)
                            {
                                channelSettings.ImageModuleId = imageModule.Id;
                                channelSettings.Name = imageModule.Name;
                            }
                        }

                        // The factory name and the request's settings travel with the returned DTO
                        // in AdditionalProperties.
                        newPlugin.AdditionalProperties["FactoryName"] = pluginType.FactoryName;
                        newPlugin.AdditionalProperties["Settings"] = plugin.Settings;
                        createdPlugins.Add(newPlugin);
                    }

                    foreach (var freeSerial in freeSerials)
                    {
                        errors.Add(new RemotePluginManagement.ErrorResponseDto
                            {
                                Status = RemotePluginManagement.ErrorStatusDto.UNKNOWN,
                                Body = new RemotePluginManagement.ErrorBodyDto
                                    { Type = freeSerial, LoaderId = pluginLoaderId }
                            }
                        );
                    }

                    foreach (var remainingSlot in remainingSlots)
                    {
                        errors.Add(new RemotePluginManagement.ErrorResponseDto
                            {
                                Status = RemotePluginManagement.ErrorStatusDto.OVERFLOW,
                                Body = new RemotePluginManagement.ErrorBodyDto
                                {
                                    Type = remainingSlot.Key,
                                    MaxCount = remainingSlot.Value,
                                    LoaderId = pluginLoaderId
                                }
                            }
                        );
                    }
                },
                _ =>
                {
                    // When free serials cannot be fetched, no item for this loader is created and
                    // a single UNAVAILABLE error is reported for it.
                    unavailableLoaders.Add(pluginLoaderId);
                    return Task.CompletedTask;
                }
            );
        }

        // Errors for loaders that were not found or unavailable are appended after all per-item
        // UNKNOWN and OVERFLOW errors.
        foreach (var notFoundLoader in notFoundLoaders)
        {
            errors.Add(new RemotePluginManagement.ErrorResponseDto
                {
                    Status = RemotePluginManagement.ErrorStatusDto.NOTFOUND,
                    Body = new RemotePluginManagement.ErrorBodyDto { LoaderId = notFoundLoader }
                }
            );
        }

        foreach (var unavailableLoader in unavailableLoaders)
        {
            errors.Add(new RemotePluginManagement.ErrorResponseDto
                {
                    Status = RemotePluginManagement.ErrorStatusDto.UNAVAILABLE,
                    Body = new RemotePluginManagement.ErrorBodyDto { LoaderId = unavailableLoader }
                }
            );
        }

        return (createdPlugins, errors);
    }

    /// <summary>
    /// Stores a new plugin record and returns its API form together with the default image module,
    /// or null when none was made.
    /// </summary>
    private async Task<(RemotePluginManagement.PluginDto, RemotePluginManagement.PluginModuleDto?)> CreateNewPlugin(
        PluginLoaderInfo pluginLoader,
        Models.PluginLoader.RemotePluginInfo pluginType,
        string serial,
        string displayName)
    {
        var plugin = _dataService.PluginsRepository.Create(new DbPlugin
        {
            Id = Guid.NewGuid(),
            LoaderId = pluginLoader.Id,
            Serial = serial,
            DisplayName = displayName,
            TypeName = pluginType.DisplayName,
            FactoryName = pluginType.FactoryName,
            MaxImageModules = pluginType.Channels?.MaxImageModules ?? -1
        });

        //Create default image module?
        RemotePluginManagement.PluginModuleDto? pluginModule = null;
        if (plugin.MaxImageModules > 0)
        {
            var result = await _modulesService.AddModule(plugin.Id, RemotePluginManagement.ModuleTypeDto.IMAGE);
            // Keeps the module only if AddModule returned the module case; any other outcome
            // leaves pluginModule null and the plugin stays created.
            result.TryPickT0(out pluginModule, out _);
        }

        // Versions come from the type and the loader info already in hand, so no further loader
        // lookup is needed here.
        return (plugin.ToApiPlugin(pluginType.Version.Display, pluginLoader.ClientVersion.Display, pluginLoader.Name), pluginModule);
    }

    /// <summary>
    /// Always completes with an Unavailable value.
    /// </summary>
    public Task<Unavailable> Test => Task.FromResult(new Unavailable());

    /// <summary>
    /// Deletes each id in turn and reports All, Some with the deleted ids, or None, by comparing
    /// the count deleted with the count requested.
    /// </summary>
    public Task<OneOf<All, Some<Guid>, None>> DeletePlugin(IList<Guid> guids)
    {
        var pluginRepo = _dataService.PluginsRepository;

        List<Guid> deletedPluginIds = [];
        foreach (var guid in guids)
        {
            // Only ids the repository reports as deleted go on to module cleanup and count toward
            // the result.
            bool deleted = pluginRepo.Delete(guid);
            if (deleted)
            {
                deletedPluginIds.Add(guid);
            }
        }

        // For each deleted plugin, delete all the module
        deletedPluginIds.ForEach(id =>
        {
            // Blocks on the module lookup for each deleted plugin, then passes all of its module
            // ids to DeleteModule in one call.
            var modules =
                _modulesService.GetModules(id)
                    .GetAwaiter()
                    .GetResult()
                    .Select(m => m.Id)
                    .ToList();

            _modulesService.DeleteModule(modules);
        });

        
        
        // This is checked before the zero case, so an empty input list returns All rather than
        // None.
        if(deletedPluginIds.Count == guids.Count)
            return Task.FromResult((OneOf<All, Some<Guid>, None>)new All());
        if(deletedPluginIds.Count == 0)
            return Task.FromResult((OneOf<All, Some<Guid>, None>)new None());
        return Task.FromResult((OneOf<All, Some<Guid>, None>)new Some<Guid>(deletedPluginIds));
    }

    /// <summary>
    /// Builds the API view of every stored plugin, whatever loader it belongs to.
    /// </summary>
    private async Task<IEnumerable<RemotePluginManagement.PluginDto>> GetAllPlugins()
    {
        var repo = _dataService.PluginsRepository;

        var loaders = new Dictionary<Guid, PluginLoaderInfo>();
        var plugins = new List<RemotePluginManagement.PluginDto>();

        foreach (var plugin in repo.All())
        {
            // Caches loader info per loader id, including null for a loader that is not connected,
            // so each loader is queried at most once.
            if (!loaders.ContainsKey(plugin.LoaderId))
                loaders[plugin.LoaderId] = await _pluginLoaderService.GetConnectedPluginLoaderInfo(plugin.LoaderId);

            GetVersions(loaders[plugin.LoaderId], plugin.TypeName, out var pluginVersion, out var loaderVersion);
            // A plugin whose loader is not connected is still listed, with empty versions and an
            // empty loader name.
            string? remoteLoaderName = loaders[plugin.LoaderId]?.Name;

            plugins.Add(plugin.ToApiPlugin(pluginVersion, loaderVersion, remoteLoaderName ?? string.Empty));
        }

        return plugins;
    }

    /// <summary>
    /// Looks up the plugin type by display name, which matches the TypeName saved by
    /// CreateNewPlugin. A missing type empties only the plugin version; a missing loader empties
    /// both.
    /// </summary>
    private static void GetVersions(PluginLoaderInfo? loader, string pluginTypeDisplay, out string pluginVersion,
        out string loaderVersion)
    {
        if (loader is not null)
        {
            var pluginType = loader.PluginTypes
                .FirstOrDefault(t => t.Value.DisplayName == pluginTypeDisplay)
                .Value;

            pluginVersion = pluginType?.Version.Display ?? string.Empty;
            loaderVersion = loader.ClientVersion.Display;
        }
        else
        {
            pluginVersion = string.Empty;
            loaderVersion = string.Empty;
        }
    }

    /// <summary>
    /// A null id lists all plugins. Otherwise an unconnected loader gives NotFound, even when the
    /// repository still holds plugins for it.
    /// </summary>
    public async Task<OneOf<IEnumerable<RemotePluginManagement.PluginDto>, NotFound>>
        GetPluginByLoader(Guid? pluginLoaderId)
    {
        // Return all plugins
        if (pluginLoaderId is null)
            return (await GetAllPlugins()).ToList();

        var loader = await _pluginLoaderService.GetConnectedPluginLoaderInfo(pluginLoaderId.Value);

        if (loader is null)
        {
            return new NotFound();
        }

        var plugRepo = _dataService.PluginsRepository;

        var plugins = plugRepo
            .FindByLoaderId(loader.Id);

        // The projection is lazy, so versions and names are worked out when the caller enumerates
        // the result, not at this return.
        return OneOf<IEnumerable<RemotePluginManagement.PluginDto>, NotFound>.FromT0(plugins.Select(p =>
        {
            GetVersions(loader, p.TypeName, out var pluginVersion, out var loaderVersion);
            return p.ToApiPlugin(pluginVersion, loaderVersion, loader.Name);
        }));
    }

    /// <summary>
    /// Returns NotFound both when no record has this id and when the record's loader is not
    /// connected.
    /// </summary>
    public async Task<OneOf<RemotePluginManagement.PluginDto, NotFound>> GetPluginByPluginId(Guid pluginId)
    {
        var plugRepo = _dataService.PluginsRepository;
        var plugin = plugRepo.FindById(pluginId);

        if (plugin is null)
        {
            return new NotFound();
        }

        var pluginLoader = await _pluginLoaderService.GetConnectedPluginLoaderInfo(plugin.LoaderId);
        if (pluginLoader is null)
        {
            return new NotFound();
        }

        GetVersions(pluginLoader, plugin.TypeName, out var pluginVersion, out var loaderVersion);
        return plugin.ToApiPlugin(pluginVersion, loaderVersion, pluginLoader.Name);
    }
}
