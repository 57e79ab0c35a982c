/*
 * Hands out one lazily built repository per model type, all sharing the single ILiteDatabase set
 * by a subclass constructor. DataService opens the file database and UnitTestDataService an
 * in-memory one, and each disposes it. Repositories are created on first property read and cached,
 * so their constructors' index setup runs once per service instance.
 */
using LiteDB;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;

namespace RemotePluginGateway.Database;

public abstract class BaseDataService : IDataService
{
    /// <summary>
    /// Null until a subclass constructor assigns it; every repository getter passes it on, so it
    /// must be set before any repository is read.
    /// </summary>
    protected ILiteDatabase Database = null!;

    private IDeletionTokenRepository? _deletionTokenRepository;
    private IPluginSettingsRepository? _configurationRepository;
    private IPluginsRepository? _pluginsRepository;
    private IModulesRepository? _modulesRepository;
    private IPluginModuleSettingsRepository? _pluginModuleSettingsRepository;
    private IMediaChannelRepository? _mediaChannelRepository;
    private MeldaTro.Gateway.Api.Service.Database.IGlobalDataRepository? _globalDataRepository;

    public IDeletionTokenRepository DeletionTokenRepository
    {
        get => _deletionTokenRepository ??= new DeletionTokenRepository(Database);
    }

    public MeldaTro.Gateway.Api.Service.Database.IGlobalDataRepository GlobalDataRepository
    {
        get => _globalDataRepository ??= new MeldaTro.Gateway.Database.GlobalDataRepository(Database);
    }

    public IPluginSettingsRepository SettingsRepository
    {
        get => _configurationRepository ??= new PluginSettingsRepository(Database);
    }

    public IPluginsRepository PluginsRepository
    {
        get => _pluginsRepository ??= new PluginsRepository(Database);
    }

    public IModulesRepository ModulesRepository
    {
        get => _modulesRepository ??= new ModulesRepository(Database);
    }

    public IPluginModuleSettingsRepository PluginModuleSettingsRepository
    {
        get => _pluginModuleSettingsRepository ??= new PluginModuleSettingsRepository(Database);
    }

    public IMediaChannelRepository MediaChannelRepository
    {
        get => _mediaChannelRepository ??= new MediaChannelRepository(Database);
    }

    /// <summary>
    /// Stops at the first repository whose Clear returns false, leaving the later ones uncleared;
    /// deletion tokens are not part of this sweep.
    /// </summary>
    public bool ClearAll()
    {
        return SettingsRepository.Clear() &&
               PluginsRepository.Clear() &&
               ModulesRepository.Clear() &&
               PluginModuleSettingsRepository.Clear() &&
               MediaChannelRepository.Clear() &&
               GlobalDataRepository.Clear();
    }
}

public class DataService : BaseDataService, IDisposable
{
    public DataService()
    {
        // Each service builds its own factory, so the factory's cached database is per service
        // instance.
        Database = new DatabaseFactory().GetDatabase();
    }

    public void Dispose()
    {
        Database.Dispose();
    }
}

public class UnitTestDataService : BaseDataService, IDisposable
{
    public UnitTestDataService()
    {
        Database = new DatabaseFactory().GetInMemoryDatabase();
    }

    public void Dispose()
    {
        Database.Dispose();
    }
}
