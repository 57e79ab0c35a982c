/*
 * Keeps the gateway's action mappings as one root object stored under a single global-data key.
 * Every operation reads that root through GetMappingConfigRoot, changes its list, and writes the
 * whole root back through StoreMappingSettings. The manager only receives the root through
 * ApplyCurrentConfig; creating, updating or deleting a mapping never calls it.
 */
using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;
using MeldaTro.Gateway.SelroLix.Service;
using RemotePluginGateway.API.Service;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping.Service;

public class SelroLixActionMappingService : IGCoreActionMappingService
{
    private IDataService _db;
    private IGCoreActionMappingManager _manager;
    private IHistoryService _history;

    public SelroLixActionMappingService(IDataService db, IGCoreActionMappingManager manager, IHistoryService historyService)
    {
        _db = db;
        _manager = manager;
        _history = historyService;
    }

    public OneOf<TemplatedSelroLixActionMappingConfig, None, Error<Exception>>
        CreateMapping(TemplatedSelroLixActionMappingConfig mapping)
    {
        var settings = GetMappingConfigRoot();

        // A duplicate Id returns None before anything is written, so an existing mapping is never
        // overwritten here.
        if (settings.SelroLixActionMappings.Any(e => e.Id == mapping.Id))
        {
            return new None();
        }

        settings.SelroLixActionMappings.Add(mapping);
        var done = StoreMappingSettings(settings);

        if (!done)
        {
            return new Error<Exception>(new Exception("could not save mappings"));
        }

        return mapping;
    }

    public bool DeleteMapping(Guid id)
    {
        var settings = GetMappingConfigRoot();
        // The predefined check sits inside the predicate, so an Id that belongs to a predefined
        // mapping removes nothing and returns false, the same as an unknown Id.
        var removed = settings.SelroLixActionMappings.RemoveAll(e => e.Id == id && !e.IsPredefined);
        if (removed == 0)
        {
            return false;
        }

        var done = StoreMappingSettings(settings);
        return done;
    }

    public IEnumerable<TemplatedSelroLixActionMappingConfig> GetMappingConfigs()
    {
        var root = GetMappingConfigRoot();

        return root.SelroLixActionMappings;
    }

    /// <summary>
    /// Reading can also write. If nothing is stored yet, the defaults are saved; otherwise any
    /// missing predefined defaults are merged in and saved.
    /// </summary>
    public SelroLixActionMappingConfigurationRoot GetMappingConfigRoot()
    {
        var setting = _db.GlobalDataRepository
            .GetGlobalDataModel<SelroLixActionMappingConfigurationRoot>("SelroLixActionMappingConfigurationRoot");

        if (setting == null)
        {
            return InitMappingSettings();
        }

        return MergeDefaults(setting);
    }

    private SelroLixActionMappingConfigurationRoot InitMappingSettings()
    {
        var settings = SelroLixActionMappingConfigurationRoot.Default;
        // This first save skips StoreMappingSettings, so no history entry is added for it.
        _db.GlobalDataRepository.SetGlobalData(
            "SelroLixActionMappingConfigurationRoot",
            settings
        );

        return settings;
    }

    private SelroLixActionMappingConfigurationRoot MergeDefaults(SelroLixActionMappingConfigurationRoot stored)
    {
        var defaults = SelroLixActionMappingConfigurationRoot.Default;

        // For example, if the stored Ids are {A} and the predefined defaults are {A, B}, B is
        // appended and the root is saved. If nothing is missing, no write happens.
        var existingIds = stored.SelroLixActionMappings.Select(e => e.Id).ToHashSet();
        var missingDefaults = defaults.SelroLixActionMappings
            .Where(d => d.IsPredefined && !existingIds.Contains(d.Id))
            .ToList();

        if (missingDefaults.Count == 0)
        {
            return stored;
        }

        stored.SelroLixActionMappings.AddRange(missingDefaults);
        StoreMappingSettings(stored);
        return stored;
    }

    private bool StoreMappingSettings(SelroLixActionMappingConfigurationRoot settings)
    {
        // The history entry is added before the write and is kept even when SetGlobalData returns
        // false.
        _history.AddEntry(new GlobalDataHistoryEntry());
        return _db.GlobalDataRepository.SetGlobalData("SelroLixActionMappingConfigurationRoot", settings);
    }

    public void ApplyCurrentConfig()
    {
        _manager.LoadConfig(GetMappingConfigRoot());
    }

    public OneOf<TemplatedSelroLixActionMappingConfig, None, Error<Exception>>
        UpdateMapping(TemplatedSelroLixActionMappingConfig mapping)
    {
        var settings = GetMappingConfigRoot();

        if (settings.SelroLixActionMappings.All(e => e.Id != mapping.Id))
        {
            return new None();
        }

        // Replacing means removing and appending, so the updated mapping moves to the end of the
        // list.
        settings.SelroLixActionMappings.RemoveAll(e => e.Id == mapping.Id);
        settings.SelroLixActionMappings.Add(mapping);

        var done = StoreMappingSettings(settings);

        if (!done)
        {
            return new Error<Exception>(new Exception("could not save mappings"));
        }

        return mapping;
    }
}
