using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MeldaTro.Gateway.SelroLix.MetadataMapping.Service;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

using RemotePluginGateway.API.Service;

/// <summary>
/// Lifecycle host module — registers and wires the SelroLix action mapping service.
/// </summary>
public class SelroLixActionMappingModule : IMainEntry
{
    /// <summary>
    /// Holds the service so it can be re-applied both at startup and on each setup change.
    /// </summary>
    private readonly IGCoreActionMappingService _mappingService;

    /// <param name="mappingService">Service whose current configuration is applied on startup.</param>
    /// <param name="historyService">Used to re-apply mappings after a setup snapshot is applied.</param>
    public SelroLixActionMappingModule(
        IGCoreActionMappingService mappingService,
        IHistoryService historyService)
    {
        _mappingService = mappingService;
        // The handler is attached for the life of the module and is never detached.
        historyService.SetupApplied += OnSetupApplied;
    }

    private void OnSetupApplied() => _mappingService.ApplyCurrentConfig();

    public Task MainAsync(CancellationToken token = default)
    {
        // Applies the stored rules once at startup; later changes are applied through
        // OnSetupApplied.
        _mappingService.ApplyCurrentConfig();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Registers services in DI.
    /// </summary>
    public static void InitializeModule(IModuleInitialization init)
    {
        // Registered as a singleton so the startup path and the setup-change handler share one
        // mapping service.
        init.RegisterServices(r =>
            r.Services.AddSingleton<
                IGCoreActionMappingService,
                SelroLixActionMappingService>());
    }
}
