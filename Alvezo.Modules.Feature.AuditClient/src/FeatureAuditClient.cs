/*
 * Module entry that registers the audit client services; MainAsync does no work. Options are bound
 * from the AuditClient and AuditDestinationServers sections, and the factory and the instance
 * manager are registered as singletons. Each singleton is also exposed through its second
 * interface by casting the same instance, so destination updates reach the objects that serve
 * clients and log entries.
 */
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Audit.Client.Interfaces;
using Alvezo.Modules.Feature.Https;
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Audit.Client;

public class FeatureAuditClient : IMainEntry
{
    public Task MainAsync(CancellationToken token = default)
    {
        return Task.CompletedTask;
    }

    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(s =>
        {
            var services = s.Services;            
            //register services
            services.AddOptions<AuditClientConfig>().BindConfiguration(AuditClientConfig.RootKey);
            services.AddOptions<AuditDestinationServersConfig>().BindConfiguration(AuditDestinationServersConfig.RootKey);
            services.AddSingleton<IAuditClientFactory, AuditClientFactory>();
            // Casting the resolved instance, instead of registering the type a second time, keeps
            // one factory behind both interfaces.
            services.AddSingleton<IAuditClientFactoryDestinations>(d=>(IAuditClientFactoryDestinations)d.GetRequiredService<IAuditClientFactory>());
            services.AddSingleton<IAuditLogger,AuditLogInstanceManager>();
            services.AddSingleton<IAuditLoggerDestinations>(e=>(IAuditLoggerDestinations)e.GetRequiredService<IAuditLogger>());
            FeatureHttps.RegisterHttpClient(services, FeatureAuditClientConstants.AuditHttpClientBaseName);
        });

        init.ConfigureServices(c =>
        {
            var options = c.ApplicationServices.GetRequiredService<IOptions<AuditClientConfig>>();
            var test = options.Value.MaxSendQueueLogEntries;
        });
    }
}
