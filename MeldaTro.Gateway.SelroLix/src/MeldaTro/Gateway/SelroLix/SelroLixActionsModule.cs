/*
 * Startup module that fetches action schemas from the SelroLix API and stores them in the
 * registered schema service.
 */
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.SelroLix.Service;

namespace MeldaTro.Gateway.SelroLix;

[ModulePriorityAttribute(PriorityModuleInit.ResourceSessionIntlModule, PriorityModuleRegisterConfig.AspNetFrontend)]
public class SelroLixActionsModule(IActionSchemasService actionSchemasService, IGCoreApi selrolix) : IMainEntry
{
    public async Task MainAsync(CancellationToken token = default)
    {
        // The cast relies on InitializeModule registering ActionSchemasService as the
        // implementation, and any other registration makes it throw.
        var actionStringsSource = (ActionSchemasService)actionSchemasService;
        var actionStrings = await selrolix.GetActionInfos();
        actionStringsSource.SetActionSchemas(actionStrings!);
    }

    static public void InitializeModule(IModuleInitialization init)
    {
        // It is a singleton, so the schemas set in MainAsync are seen by every consumer.
        init.RegisterServices(r => r.Services.AddSingleton<IActionSchemasService, ActionSchemasService>());
    }
}
