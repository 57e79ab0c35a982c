/*
 * Lets a plain IHostBuilder act through the same IWebApplicationBuilder interface as the web path,
 * so console apps take the same startup route. Services and configuration are gathered in the
 * wrapper's own objects and copied into the host builder only inside Build. WebHost and
 * Environment are always null here.
 */
using Alvezo.Modules.ModuleBuilderInternal.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.ModuleBuilderInternal.Helper;


internal class ConsoleApplicationBuilderWrapper : IWebApplicationBuilder
{
    readonly IHostBuilder _builder;
    readonly IServiceCollection _services;
    /// <summary>
    /// Built lazily on the first read of Configuration and cached. Sources added to
    /// ConfigurationBuilder after that first read do not reach the cached root.
    /// </summary>
    IConfigurationRoot? _config;
    readonly ConfigurationBuilder _configBuilder;

    internal ConsoleApplicationBuilderWrapper(IHostBuilder builder)
    {
        _builder = builder;
        _services = new ServiceCollection();
        _configBuilder = new ();
    }

    public IServiceCollection Services => _services;
    public IConfigurationBuilder ConfigurationBuilder => _configBuilder;
    public IConfigurationRoot Configuration
    {
        get
        { 
            if (_config == null)
            {
                _config = _configBuilder.Build();
            }
            return _config ?? throw new InvalidOperationException("Config mustn't be zero");
        }
    }
    public IHostBuilder Host => _builder;
    public IWebHostBuilder? WebHost => null;
    public IWebHostEnvironment? Environment => null;

    public (IHost, IApplicationBuilder) Build()
    {
        // GetCommandLineArgs returns the program path first, so it is skipped to pass only the
        // real arguments.
        _builder.ConfigureDefaults(System.Environment.GetCommandLineArgs().Skip(1).ToArray());
        _builder.ConfigureLogging(l => { });
        // The callback runs while _builder.Build executes, copying every descriptor collected in
        // Services at that moment into the host's collection.
        _builder.ConfigureServices(s => { foreach (var service in _services) s.Add(service); });
        _builder.ConfigureHostConfiguration(c =>
        {
            // If Configuration was never read, _config is still null and nothing from
            // ConfigurationBuilder is added to the host.
            if (_config != null)
            {
                c.AddConfiguration(_config);
            }
        });
        var host = _builder.Build();
        // Wrapping the host's services gives callers an IApplicationBuilder, matching the tuple
        // shape of the web wrapper.
        var appBuilder = new ApplicationBuilder(host.Services);
        var loggerFactory = host.Services.GetRequiredService<ILoggerFactory>();
        return (host, appBuilder);
    }
}
