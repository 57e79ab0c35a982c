using System.Diagnostics.CodeAnalysis;
using System.Reflection;

using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.ValueObjects;

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.Registration;

/// <summary>
/// Gathers the service collection, configuration, builders and version data that modules register
/// against.
/// </summary>
public class ServiceRegistration : IServiceRegistration
{
    private readonly IServiceCollection _services;
    private readonly Microsoft.Extensions.Configuration.IConfigurationRoot _configManager;
    private readonly IHostBuilder _hostBuilder;
    private readonly IWebHostBuilder _webHost;
    private readonly IModulesConfigurationHelper _configHelper;
    private readonly VersionInfo _currentVersion;
    private readonly IApplicationEnvironment _environment;

    public ServiceRegistration(IServiceCollection initialServiceCollection, IConfigurationRoot configManager, IHostBuilder hostBuilder,
        IWebHostBuilder webHost, VersionInfo currentVersion, IApplicationEnvironment environment,
        IModulesConfigurationHelper? modulesConfigurationHelper = null)
    {
        _services = initialServiceCollection;
        _configManager = configManager;
        _hostBuilder = hostBuilder;
        _webHost = webHost;
        _currentVersion = currentVersion;
        // Without a supplied helper, settings bind against this same configuration root and
        // service collection.
        _configHelper = modulesConfigurationHelper ?? new ModulesConfigurationHelper(_configManager, _services);
        _environment = environment;
    }

    public IConfigurationRoot Configuration => _configManager;

    /// <summary>
    /// Controller from the calling assembly are publishing on target webserver, when added from within
    /// the host-application. Hence this API has been deleted from the interface.
    /// </summary>
    /// <remarks>
    /// Only used for the test-isolation when starting each test configuration,
    /// because controller from other assemblies cannot be removed programmatically!
    /// </remarks>
    public void AddLocalWebApiControllers()
    {
        // GetCallingAssembly returns the assembly of the direct caller; an inlined or forwarding
        // wrapper changes which assembly is added.
        var myAssembly = Assembly.GetCallingAssembly();
        // AddMvc is called on every use; each call adds the given assembly as another application
        // part.
        _services.AddMvc().AddApplicationPart(myAssembly);
    }

    /// <summary>
    /// Controller from the calling assembly are publishing on target webserver, when added from within
    /// the host-application. Hence this API has been deleted from the interface.
    /// </summary>
    /// <remarks>
    /// Only used for the test-isolation when starting each test configuration,
    /// because controller from other assemblies cannot be removed programmatically!
    /// </remarks>
    public void AddLocalWebApiControllers<T>()
    {
        _services.AddMvc().AddApplicationPart(typeof(T).Assembly);
    }

    /// <summary>
    /// Controller from the calling assembly are publishing on target webserver, when added from within
    /// the host-application. Hence this API has been deleted from the interface.
    /// </summary>
    /// <remarks>
    /// Only used for the test-isolation when starting each test configuration,
    /// because controller from other assemblies cannot be removed programmatically!
    /// </remarks>
    public void AddLocalWebApiControllers(Assembly assembly)
    {
        _services.AddMvc().AddApplicationPart(assembly);
    }

    public IServiceCollection Services => _services;

    public IHostBuilder HostBuilder => _hostBuilder;

    /// <summary>
    /// Null in console mode; access then throws instead of returning null.
    /// </summary>
    public IWebHostBuilder WebHostBuilder => _webHost ?? throw new NotImplementedException("Web host not available in console mode");

    public IModulesConfigurationHelper ConfigurationHelper => _configHelper;
    

    public VersionInfo CurrentVersion => _currentVersion;
    public IApplicationEnvironment Environment => _environment;
}
