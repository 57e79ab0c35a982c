/*
 * Adds ASP.NET Core's exception handler middleware at the front of the request pipeline, so
 * exceptions thrown by later middleware and endpoints go to the handler configured through
 * ExceptionHandlerOptions in ApiHostModule.
 */
using Alvezo.Shared.Modules;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.ModuleConfigurations;
using Microsoft.AspNetCore.Builder;

namespace RemotePluginGateway.Controllers.Modules;

[ModulePriority((PriorityModuleInit)(int)DefaultModulesPriority.HostingEnvironment + 25, PriorityModuleRegisterConfig.LastEntries + 50)]
public class FeatureExceptionHandler : IMainBase
{
    public static void InitializeModule(IModuleInitialization init)
    {
        init.ConfigureServices(c =>
        {
            c.RequestPipeline.Insert(Alvezo.Shared.Modules.Enumerations.PipelinePriority.First, app => app.UseExceptionHandler());
        });
    }
}
