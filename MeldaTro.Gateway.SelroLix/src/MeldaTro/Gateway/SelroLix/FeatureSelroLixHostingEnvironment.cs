/*
 * Registers a host configuration step that acts only when the process has no managed entry
 * assembly, as happens when managed code is started from a native host. In that case it takes the
 * application name from the assembly holding RemotePluginGateway.Main, or a fixed fallback if that
 * name is null. It sets that name as the hosting environment's ApplicationName and, on Windows, as
 * the event log source name.
 */
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.EventLog;
using System;
using System.Reflection;

namespace MeldaTro.Gateway.SelroLix;

[ModulePriority(PriorityModuleInit.First, PriorityModuleRegisterConfig.First)]
public class FeatureSelroLixHostingEnvironment : IMainBase
{
    public static void InitializeModule(IModuleInitialization init)
    {
        init.ConfigureHost((c) =>
        {
            IHostBuilder hostBuilder = c.HostBuilder;
            var entryAssembly = Assembly.GetEntryAssembly();

            if (entryAssembly is null)
            {
                var appName = typeof(RemotePluginGateway.Main).Assembly.GetName().Name ?? "FeatureSelroLixHostingEnvironment";
                
                hostBuilder.ConfigureServices((host, services) =>
                {
                    if (OperatingSystem.IsWindows())
                    {
                        services.Configure<EventLogSettings>(
                            o => { if (OperatingSystem.IsWindows()) { o.SourceName = appName; } });
                    }
                    host.HostingEnvironment.ApplicationName = appName;
                });
            }
        });
    }
}
