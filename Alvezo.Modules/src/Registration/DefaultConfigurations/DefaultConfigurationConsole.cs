/*
 * Console counterpart of the web default configuration, implementing the same module interfaces.
 * Only RegisterServices does anything: it registers the default services, using the version info
 * given through Set, and the logger. The pipeline and host hooks are empty, so no HTTP server, MVC
 * or Swagger is set up. Set should come first, or Invalid is passed on.
 */
namespace Alvezo.Modules.Registration.DefaultConfigurations;

using Alvezo.Modules;
using Alvezo.Modules.DefaultServices.Ports;
using Alvezo.Shared.Modules.Interfaces;

public class DefaultConfigurationConsole : IModuleService, IModuleServiceConfiguration, IModuleServiceRegistration, IModuleHostConfiguration, IVersionConfiguration {
    public ProductVersionInfo ProductVersionInfo { get; set; } = Alvezo.Modules.ProductVersionInfo.Invalid;

    /// <summary>
    /// Left empty: a console host has no request pipeline to configure.
    /// </summary>
    public void ConfigureServices(IServiceConfiguration serviceConfiguration) {
    }

    public void RegisterServices(IServiceRegistration serviceRegistration) {
        var services = serviceRegistration.Services;

        // Services registrieren
        BaseServicesRegistration.RegisterDefaultServices(services, ProductVersionInfo);

        BaseServicesRegistration.RegisterLogger(serviceRegistration, services);
    }
    public void Set(ProductVersionInfo info) => ProductVersionInfo = info;

    /// <summary>
    /// Left empty, so the host builder is used unchanged, with no Kestrel or web host setup.
    /// </summary>
    public void ConfigureHost(IHostConfiguration configuration) {
    }
}
