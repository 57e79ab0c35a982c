/*
 * Keeps an in-memory list of extension schemas collected from the metadata modules of every stored
 * plugin. FetchExtensionSchemas asks each such module for its schemas through the plugin gateway,
 * all in parallel, and swaps the combined result into the list in one step.
 * GetExtensionSchemasAsync starts that fetch only while the list is empty. Both readers hand out
 * copies taken under the same lock that guards the swap.
 */
using Grpc.Core;
using Microsoft.Extensions.Logging;
using PluginLoader;
using MeldaTro.Api.Structures;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Cache;
using MeldaTro.Gateway.Protobuf;
using RemotePluginGateway.API;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database.Models;
using Alvezo.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Guid = System.Guid;

namespace MeldaTro.Gateway.Service;

public class ExtensionSchemaCache : IExtensionSchemaCache
{
    private readonly IPluginGateway _gatewayService;
    private readonly IPluginToModuleMap _pluginToModuleMap;
    private readonly IDataService _dataService;
    private readonly ILogger _logger;

    public IReadOnlyList<ExtensionSchema> ExtensionSchemas
    {
        get
        {
            // A copy is taken under the lock, so a later fetch does not change what a caller
            // already holds, as in GetExtensionSchemasAsync.
            lock (_schemasLock)
            {
                return _extensionSchemas
                    .ToList()
                    .AsReadOnly();
            }
        }
    }

    /// <summary>
    /// Only read or written while holding _schemasLock; callers get copies, never this list.
    /// </summary>
    private readonly List<ExtensionSchema> _extensionSchemas = new();
    private readonly object _schemasLock = new();

    public ExtensionSchemaCache(ILogger<ExtensionSchemaCache> logger, IPluginGateway pluginGateway, IPluginToModuleMap pluginToModuleMap, IDataService dataService)
    {
        _dataService = dataService;
        _logger = logger;
        _gatewayService = pluginGateway;
        _pluginToModuleMap = pluginToModuleMap;
    }

    /// <summary>
    /// Gets extension schemas from the cache. If cache is empty, fetches from plugin loaders.
    /// </summary>
    public async Task<IReadOnlyList<ExtensionSchema>> GetExtensionSchemasAsync(CancellationToken cancellationToken = default)
    {
        // The empty check reads a copy, and the fetch then runs outside the lock. Concurrent
        // callers that both see an empty list can each fetch, and since every fetch replaces the
        // whole list, the last one to finish wins. If no module returns schemas, the list stays
        // empty and the next call fetches again.
        if (ExtensionSchemas.Count == 0)
        {
            _logger.LogDebug("ExtensionSchemas cache is empty, fetching schemas from plugin loaders in config.");
            await FetchExtensionSchemas(cancellationToken);
        }

        lock (_schemasLock)
        { 
            return _extensionSchemas
                .ToList()
                .AsReadOnly();
        }
    }

    public async ValueTask FetchExtensionSchemas(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Fetching extension schemas from plugin loaders in config");

        // A plugin whose module lookup returns null or no metadata modules is logged and skipped;
        // with no plugins at all, the cached list ends up cleared.
        var plugins = _dataService.PluginsRepository.All().ToList();
        var fetchTasks = new List<Task<(Guid pluginId, Guid moduleId, List<ExtensionSchema>? schemas)>>();

        foreach (var plugin in plugins)
        {
            var metadataModuleIds = _pluginToModuleMap.GetModuleIdsForPluginAndType(plugin.Id, PluginModuleType.MetadataModuleType)
                ?.ToList() ?? new List<Guid>();

            if (metadataModuleIds.Count == 0)
            {
                _logger.LogInformation("No metadata module found for plugin {pluginId}", plugin.Id);
                continue;
            }

            foreach (var metadataModuleId in metadataModuleIds)
            {
                // One task is started per module before any is awaited, so modules are queried
                // concurrently; for example, two plugins with two and one metadata modules give
                // three parallel requests.
                fetchTasks.Add(FetchSchemasForModuleAsync(plugin, metadataModuleId, cancellationToken));
            }
        }

        // FetchSchemasForModuleAsync catches every exception, so a failing module yields a null
        // entry rather than faulting WhenAll. Results keep the order of fetchTasks, so schemas are
        // appended plugin by plugin, module by module.
        var results = await Task.WhenAll(fetchTasks);

        var schemas = new List<ExtensionSchema>();

        foreach (var (pluginId, metadataModuleId, newExtensionSchemaList) in results)
        {
            if (newExtensionSchemaList?.Count > 0)
            {
                schemas.AddRange(newExtensionSchemaList);
            }
        }

        // Update the lock object cache
        lock (_schemasLock)
        {
            // Clear and AddRange happen inside one lock, so a reader never sees a half-filled
            // list.
            _extensionSchemas.Clear();
            _extensionSchemas.AddRange(schemas);
        }
    }

    /// <summary>
    /// Fetches extension schemas from a single plugin module.
    /// </summary>
    private async Task<(Guid pluginId, Guid moduleId, List<ExtensionSchema>? schemas)> FetchSchemasForModuleAsync(
        DbPlugin plugin,
        Guid metadataModuleId,
        CancellationToken cancellationToken)
    {
        try
        {
            // The command is routed to the loader that hosts the plugin through LoaderId, and
            // names the plugin instance and the metadata module to query.
            var returnValue = await _gatewayService.SendCommandAsync(
                new PluginLoader.PluginCommandWrapper
                {
                    ClientId = plugin.LoaderId,
                    Instance = plugin.Id,
                    ModuleCommandParams = new ModuleCommandParams
                    {
                        ModuleId = metadataModuleId,
                        MetadataModuleCommandParam = new() { GetExtensionSchemasParams = new() }
                    }
                });

            // A missing reply payload and zero items both count as no schemas and return null,
            // which the caller skips.
            if (returnValue.ReturnValueGetExtensionSchemas?.Items.Count > 0)
            {
                _logger.LogInformation(
                    "Received {Count} extension schemas from plugin {pluginId} module {moduleId}",
                    returnValue.ReturnValueGetExtensionSchemas.Items.Count, plugin.Id, metadataModuleId);

                return (plugin.Id, metadataModuleId, returnValue.ReturnValueGetExtensionSchemas.Items.Select(item => item.MapFromDto()).ToList());
            }

            _logger.LogWarning("No extension schemas received from plugin {pluginId} module {moduleId}", plugin.Id,
                metadataModuleId);
            return (plugin.Id, metadataModuleId, null);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to fetch extension schemas for plugin {pluginId} module {moduleId}", plugin.Id,
                metadataModuleId);
            return (plugin.Id, metadataModuleId, null);
        }
    }
}
