/*
 * Registers the framework's default singletons and hands logger setup elsewhere.
 * RegisterDefaultServices binds the settings writer and an application description built from the
 * given version info. RegisterLogger passes the registration's configuration and the service
 * collection to DefaultLoggerRegistration.
 */
using Microsoft.Extensions.DependencyInjection;
using Alvezo.Modules.DefaultServices.ApplicationSettingsWriter;
using Alvezo.Modules.DefaultServices.Implementation;
using Alvezo.Modules.DefaultServices.Ports;
using Alvezo.Modules.Logger.Helper;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Alvezo.Modules.ModuleBuilderInternal;

namespace Alvezo.Modules.Registration
{
    internal class BaseServicesRegistration
    {
        public static void RegisterDefaultServices(IServiceCollection services, ProductVersionInfo versionInfo)
        {
            services.AddSingleton<IAppSettingsWriter, AppSettingsWriter>();
            services.AddSingleton<IApplicationDescription, ApplicationDescription>(
                s => new ApplicationDescription(versionInfo));
            // Resolves through the IApplicationDescription registration, so both interfaces return
            // the same singleton object rather than two separate descriptions.
            services.AddSingleton(s => (IApplicationDescriptionConfigure)s.GetRequiredService<IApplicationDescription>());
        }

        public static void RegisterLogger(IServiceRegistration serviceRegistration,
            IServiceCollection services)
        {

            DefaultLoggerRegistration.RegisterLogger(
                serviceRegistration.Configuration,
                services);
        }
    }
}
