using System.Collections.Concurrent;
using Alvezo.Apis.RemotePluginManagement;
using Microsoft.Extensions.Logging;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Metadata.Common;
using RemotePluginGateway.Util;
using OneOf;
using OneOf.Types;
using DbModule = RemotePluginGateway.API.Service.Database.Models.DbModule;

namespace RemotePluginGateway.Service;

public class ModulesService : IModulesService
{
    private readonly IDataService _dataService;
    private readonly IPluginSettingsService _settingsService;
    private readonly IMediaChannelService _mediaChannelService;
    
    // Lock per plugin to prevent concurrent module creation for the same plugin
    private static readonly ConcurrentDictionary<Guid, SemaphoreSlim> _pluginLocks = new();
    
    // Periodically removes locks that are currently not held
    private static readonly Timer _lockCleanupTimer = new(CleanupUnusedLocks, null, TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));
    
    public ModulesService(IDataService dataService, IPluginSettingsService settingsService, IMediaChannelService mediaChannelService)
    {
        _dataService = dataService;
        _settingsService = settingsService;
        _mediaChannelService = mediaChannelService;
    }
    
    private static void CleanupUnusedLocks(object? state)
    {
        var keysToRemove = new List<Guid>();
        foreach (var kvp in _pluginLocks)
        {
            // CurrentCount of 1 means no caller holds the semaphore at this instant. A caller that
            // got it from GetOrAdd but has not yet awaited it can still end up waiting on an
            // instance that is no longer in the dictionary, while a later caller gets a new one.
            if (kvp.Value.CurrentCount == 1)
            {
                keysToRemove.Add(kvp.Key);
            }
        }
        
        foreach (var key in keysToRemove)
        {
            // TryRemove leaves the semaphore undisposed. A caller that still holds a reference can
            // keep using it.
            _pluginLocks.TryRemove(key, out _);
        }
    }
    
    private int FindNextModuleId(List<DbModule> pluginModules, int maxImageModules)
    {
        // A limit of 0 allows no modules at all. The -1 return is the caller's signal that the
        // limit is reached, not a real id.
        if (maxImageModules == 0)
        {
            return -1;
        }
        
        // A limit of -1 means no limit, so the search runs over the whole non-negative int range.
        int maxId = maxImageModules == -1 ? int.MaxValue : maxImageModules;
        var existingIds = pluginModules.Select(x => x.LocalId);
        var allPossibleIds = Enumerable.Range(0, maxId);
        var missingIds = allPossibleIds.Except(existingIds);
        // Except yields ids in range order, so this is the lowest free id. With existing ids {0,
        // 1, 3} and a limit of 4 the result is 2. With {0, 1, 2, 3} and a limit of 4 the result is
        // -1.
        return missingIds.FirstOrDefault(-1);
    }
    
    /// <summary>
    /// Adds a single module to a plugin. This is an atomic operation using per-plugin locking
    /// to prevent concurrent module creation for the same plugin from generating duplicate IDs.
    /// </summary>
    /// <param name="pluginId">The plugin's Id.</param>
    /// <param name="moduleType">The module's type.</param>
    /// <returns>The newly created Module with its allocated local ID, or result containing NotFound/ModuleLimitExceeded if plugin doesn't exist or limit reached.</returns>
    public async Task<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>> AddModule(Guid pluginId, ModuleTypeDto moduleType)
    {
        // Atomic operation using per-plugin locking:
        // 1. Gets plugin configuration
        // 2. Finds next valid LocalId within bounds
        // 3. Creates module
        // This prevents race conditions where concurrent calls generate duplicate IDs
        var pluginLock = _pluginLocks.GetOrAdd(pluginId, _ => new SemaphoreSlim(1, 1));
        // Finding a free id and creating the module must both happen under this lock. Without it,
        // two concurrent calls could read the same existing ids and both pick the same LocalId.
        await pluginLock.WaitAsync();
        try
        {
            return await AddModuleInternal(pluginId, moduleType);
        }
        finally
        {
            // Release immediately
            pluginLock.Release();
        }
    }
    
    private async Task<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>> AddModuleInternal(Guid pluginId, ModuleTypeDto moduleType)
    {
        var modulesRepo = _dataService.ModulesRepository;
        var pluginsRepo = _dataService.PluginsRepository;
        
        // Verify plugin exists and get its configuration
        var plugin = pluginsRepo.FindById(pluginId);
        if (plugin == null)
        {
            return new NotFound();
        }
        
        // Get existing modules for this plugin
        var pluginModules = modulesRepo.FindByPluginId(pluginId).ToList();
        
        // Find next valid ID atomically (within the lock)
        int localId = FindNextModuleId(pluginModules, plugin.MaxImageModules);
        // -1 is the only value FindNextModuleId uses to say no id is free.
        if (localId == -1)
        {
            return new API.Results.ModuleLimitExceeded(plugin.MaxImageModules);
        }
        
        DbModule? module = null;
        try
        {
            // Create the module with the atomically allocated ID
            module = modulesRepo.Create(new DbModule
            {
                PluginId = pluginId,
                LocalId = localId,
                Type = moduleType.ToDbModuleType(),
                DisplayName = DisplayNameUtil.GetMediaChannelDisplayName(plugin.DisplayName, localId)
            });
            
            // Create default settings for the module
            await _settingsService.CreateDefaultModuleSettings(plugin.LoaderId, pluginId, module.Id, 
                plugin.FactoryName ?? string.Empty, moduleType);

            return module.ToApiModule();
        }
        catch (Exception)
        {
            // Cleanup on error
            if (module != null)
            {
                // The module row is removed when creating its settings fails, so no module is left
                // without settings. The exception is then rethrown to the caller.
                modulesRepo.Delete(module.Id);
            }
            throw;
        }
    }

    /// <summary>
    /// Adds multiple modules to a plugin with individual error handling.
    /// Each module is processed independently - if one fails, others can still succeed.
    /// This is an atomic operation using per-plugin locking to prevent concurrent module creation
    /// for the same plugin from generating duplicate IDs.
    /// </summary>
    /// <param name="pluginId">The plugin's Id.</param>
    /// <param name="moduleTypes">The list of module types to create.</param>
    /// <returns>A list of results, one per requested module. Each result contains either the created Module, a module limit exceeded result, or NotFound.</returns>
    public async Task<List<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>>> AddModulesBulk(
        Guid pluginId,
        IList<ModuleTypeDto> moduleTypes)
    {
        // An empty request returns an empty list without taking the lock or touching the
        // repositories.
        if (!moduleTypes.Any())
        {
            return new List<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>>();
        }

        // Lock this plugin to serialize bulk operations and prevent concurrent module creation
        // from generating duplicate IDs (allocate, create, and track IDs all within the same lock)
        var pluginLock = _pluginLocks.GetOrAdd(pluginId, _ => new SemaphoreSlim(1, 1));
        await pluginLock.WaitAsync();
        try
        {
            return await AddModulesBulkInternal(pluginId, moduleTypes);
        }
        finally
        {
            pluginLock.Release();
        }
    }

    private async Task<List<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>>> AddModulesBulkInternal(
        Guid pluginId,
        IList<ModuleTypeDto> moduleTypes)
    {
        var results = new List<OneOf<PluginModuleDto, API.Results.ModuleLimitExceeded, NotFound>>();
        var modulesRepo = _dataService.ModulesRepository;
        var pluginsRepo = _dataService.PluginsRepository;

        // Verify plugin exists and get its configuration
        var plugin = pluginsRepo.FindById(pluginId);
        // Callers get one result per requested type, so every entry is NotFound when the plugin is
        // missing.
        if (plugin == null)
        {
            // Return NotFound for each requested module
            for (int i = 0; i < moduleTypes.Count; i++)
            {
                results.Add(new NotFound());
            }
            return results;
        }

        // Get existing modules for this plugin
        var pluginModules = modulesRepo.FindByPluginId(pluginId).ToList();
        
        // Track all created/allocated IDs in memory during bulk operation
        var usedLocalIds = new HashSet<int>(pluginModules.Select(x => x.LocalId));

        // Process each module individually
        for (int i = 0; i < moduleTypes.Count; i++)
        {
            var moduleType = moduleTypes[i];
            
            // Find next available ID from the in-memory set
            int localId = FindNextAvailableId(usedLocalIds, plugin.MaxImageModules);
            
            // Once the limit is reached, every remaining request in the loop also gets
            // ModuleLimitExceeded.
            if (localId == -1)
            {
                results.Add(new API.Results.ModuleLimitExceeded(plugin.MaxImageModules));
                continue;
            }

            DbModule? module = null;
            try
            {
                // Create the module with the allocated ID
                module = modulesRepo.Create(new DbModule
                {
                    PluginId = pluginId,
                    LocalId = localId,
                    Type = moduleType.ToDbModuleType(),
                    DisplayName = DisplayNameUtil.GetMediaChannelDisplayName(plugin.DisplayName, localId)
                });

                // Add the allocated ID to our tracking set
                usedLocalIds.Add(localId);

                // Create default settings for the module
                await _settingsService.CreateDefaultModuleSettings(plugin.LoaderId, pluginId, module.Id,
                    plugin.FactoryName ?? string.Empty, moduleType);

                results.Add(module.ToApiModule());
            }
            catch (Exception)
            {
                // Cleanup on error for this specific module
                if (module != null)
                {
                    // A failure during cleanup is swallowed so the loop can go on with the
                    // remaining requests.
                    try
                    {
                        modulesRepo.Delete(module.Id);
                    }
                    catch
                    {
                        // Ignore cleanup errors
                    }
                }
                // Any failure for this entry is reported as NotFound, whatever the actual cause.
                results.Add(new NotFound());
            }
            finally
            {
                // Each loop pass starts with module cleared, so the catch block never deletes a
                // module from an earlier pass.
                module = null;
            }
        }

        return results;
    }
    
    private int FindNextAvailableId(HashSet<int> usedIds, int maxImageModules)
    {
        if (maxImageModules == 0)
        {
            return -1;
        }

        int maxId = maxImageModules == -1 ? int.MaxValue : maxImageModules;
        // This is a linear scan from 0 and returns the lowest unused id. With no limit it ends at
        // the first gap.
        for (int id = 0; id < maxId; id++)
        {
            if (!usedIds.Contains(id))
            {
                return id;
            }
        }

        return -1;
    }

    /// <summary>
    /// Deletes multiple modules from a plugin.
    /// Each module is processed independently - if one fails, others can still succeed.
    /// </summary>
    /// <param name="moduleIds">The list of modules' Ids.</param>
    /// <returns>A result indicating if all modules were successfully deleted, some were deleted, or none could be deleted.</returns>
    public async Task<OneOf<All, Some<Guid>, None>> DeleteModule(IList<Guid> moduleIds)
    {
        var moduleRepo = _dataService.ModulesRepository;
        var successfulIds = new List<Guid>();

        foreach (var moduleId in moduleIds)
        {
            // Settings and the media channel link are handled only for ids the repository actually
            // deleted. Unknown ids are skipped and count against the All result.
            if (moduleRepo.Delete(moduleId))
            {
                _settingsService.DeleteModuleSettings(moduleId);

                var mediaChannelResult = await _mediaChannelService.GetMediaChannelByModuleId(moduleId);
                if (mediaChannelResult.TryPickT0(out var mediaChannel, out _))
                {
                    // Setting ModuleId to Guid.Empty unlinks the media channel from the removed
                    // module while keeping the channel itself.
                    mediaChannel.ModuleId = Guid.Empty;
                    await _mediaChannelService.UpdateMediaChannel(mediaChannel.GlobalId,
                        mediaChannel.ToApiMediaChannel());
                }
                
                successfulIds.Add(moduleId);
            }
        }

        // Determine result based on outcome
        if (successfulIds.Count == moduleIds.Count)
        {
            return new All();
        }
        
        if (successfulIds.Count == 0)
        {
            return new None();
        }
        
        return new Some<Guid>(successfulIds);
    }

    /// <summary>
    /// Gets a module by its Id.
    /// </summary>
    /// <param name="moduleId">The module's Id.</param>
    /// <returns>An instance of the Module, or result indicating NotFound.</returns>
    public Task<OneOf<PluginModuleDto, NotFound>> GetModule(Guid moduleId)
    {
        var repo = _dataService.ModulesRepository;
        var module = repo.FindById(moduleId);
        if (module is null)
        {
            return Task.FromResult<OneOf<PluginModuleDto, NotFound>>(new NotFound());
        }

        return Task.FromResult<OneOf<PluginModuleDto, NotFound>>(module.ToApiModule());
    }

    /// <summary>
    /// Gets all modules, optionally filtered by a module's type.
    /// </summary>
    /// <param name="pluginId">The plugin's ID</param>
    /// <param name="moduleType">[Optional] The module's type.</param>
    /// <returns>All module information available.</returns>
    public Task<IEnumerable<PluginModuleDto>> GetModules(Guid pluginId, ModuleTypeDto? moduleType = null)
    {
        var repo = _dataService.ModulesRepository;
        // The list is built once here, and the returned sequence maps it to API modules lazily
        // each time it is enumerated.
        var modules = repo.FindByPluginId(pluginId).ToList();
        
        if (moduleType != null)
        {
            // The filter compares after converting each stored type to the API module type.
            return Task.FromResult(modules
                .Where(module => module.Type.ToApiModuleType() == moduleType)
                .Select(module => module.ToApiModule()));
        }
        
        return Task.FromResult(modules.Select(module => module.ToApiModule()));
    }
}
