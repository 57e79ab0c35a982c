using MeldaTro.Gateway.Api.Results;
using MeldaTro.Gateway.Api.SelroLix;
using Microsoft.Extensions.Logging;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Service;

/// <summary>
/// Keeps the setup changes made through the API until they are pushed to the core or the setup is read back from it.
/// Pushing exports the gateway's setup and global data to the core and applies it there.
/// </summary>
public class HistoryService(IDataService dataService, IGCoreApi selrolix, ISetupConverterService setupConverter, ILogger<HistoryService> logger) : IHistoryService
{
    private readonly List<IHistoryEntry> _entries = [];
    private readonly Lock _lock = new();

    public IEnumerable<IHistoryEntry> Entries
    {
        get { lock (_lock) return _entries.ToList(); }
    }

    public event Action? SetupApplied;

    public Guid CreateDeletionToken()
    {
        var token = Guid.NewGuid();
        dataService.DeletionTokenRepository.Clear();
        dataService.DeletionTokenRepository.Create(new DbDeletionToken { Id = token });
        return token;
    }

    public bool InvalidateDeletionToken(Guid token)
    {
        if (dataService.DeletionTokenRepository.FindById(token) is null)
            return false;

        dataService.DeletionTokenRepository.Clear();
        lock (_lock) _entries.Clear();
        return true;
    }

    public void AddEntry(IHistoryEntry entry)
    {
        lock (_lock) _entries.Add(entry);
    }

    public async Task<bool> ReadSetupFromSelroLixAsync()
    {
        var config = await selrolix.ReadConfigurationAsync();
        if (!config.TryPickT0(out var setup, out _))
        {
            logger.LogWarning("The core's configuration could not be read");
            return false;
        }

        var globalData = await selrolix.ReadAllGlobalData();
        setupConverter.ImportFromSelroLixSetup(setup, globalData);
        lock (_lock) _entries.Clear();
        return true;
    }

    public async Task<OneOf<Success, Error, Unavailable>> PushSetupToSelroLixAsync()
    {
        if (!(await selrolix.ReadConfigurationAsync()).IsT0)
            return new Unavailable();

        var (setup, globalData) = setupConverter.ExportToSelroLixSetup();
        if (!await selrolix.ApplyConfigurationAsync(setup))
            return new Error();

        await selrolix.ClearGlobalData();
        foreach (var (key, value) in globalData)
            await selrolix.StoreGlobalData(key, value);

        lock (_lock) _entries.Clear();
        SetupApplied?.Invoke();
        return new Success();
    }
}
