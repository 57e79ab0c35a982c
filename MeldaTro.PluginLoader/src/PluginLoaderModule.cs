/*
 * Sets up the plugin loader host. InitializeModule adds JSON settings files (fixed /etc paths on
 * Linux, a local file elsewhere) and then environment variables, binds ApplicationOptions,
 * registers RemotePluginLoader as the single IPluginLoader and adds a metadata converter factory.
 * At run time, the constructor fills the static logger and MainAsync asks the registered loader to
 * enumerate plugins.
 */
using System;
using System.IO;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Metadata;
using MeldaTro.PluginLoader.Options;
using MeldaTro.PluginLoader.Util;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace MeldaTro.PluginLoader;

/// <summary>
/// Module which bootstraps the plugin loader.
/// </summary>
public class PluginLoaderModule : IMainEntry
{
    /// <summary>
    /// Logger instance for use from static contexts.
    /// </summary>
    internal static ILogger<PluginLoaderModule> StaticLogger = null!;
    private readonly IServiceProvider _provider;

    /// <summary>
    /// Constructs an instance of this module.
    /// </summary>
    public PluginLoaderModule(IServiceProvider provider)
    {
        _provider = provider;
        // StaticLogger is set only here, so static code that logs before any instance is built
        // sees null, and each new instance replaces it.
        StaticLogger = provider.CreateScope().ServiceProvider.GetRequiredService<ILogger<PluginLoaderModule>>();
    }

    public Task MainAsync(CancellationToken token = default)
    {
        // GetService returns null when no IPluginLoader is registered, so the call is skipped;
        // enumeration runs synchronously before the completed task is returned.
        _provider.GetService<IPluginLoader>()?.EnumeratePlugins();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Initializes the module and registers its services.
    /// </summary>
    /// <param name="init">Represents the module initialization instance</param>
    public static void InitializeModule(IModuleInitialization init)
    {
        init.ConfigureHost(c =>
        {
            c.HostBuilder.ConfigureAppConfiguration((hostingContext, config) =>
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // RPM Config files /etc/alvezo/pluginloader/appsettings.json and /etc/alvezo/pluginloader/pluginloader_appsettings.json
                    config.AddJsonFile("/etc/alvezo/pluginloader/pluginloader_appsettings.json", optional: true, reloadOnChange: true);
                    // Sources added later win for the same key, so appsettings.json overrides
                    // pluginloader_appsettings.json, and the environment variables added below
                    // override both.
                    config.AddJsonFile("/etc/alvezo/pluginloader/appsettings.json", optional: true, reloadOnChange: true);

                }
                else
                {
                    config.AddJsonFile("pluginloader_appsettings.json", optional: true, reloadOnChange: true);
                }

                config.AddEnvironmentVariables();
            });
        });
        init.RegisterServices(s =>
        {
            s.Services.Configure<ApplicationOptions>(s.Configuration.GetSection("Application"));
            s.Services.AddSingleton<IPluginLoader, RemotePluginLoader>();

            // An empty assembly Location makes GetDirectoryName return null, so baseDir becomes
            // empty and the templates path below becomes the relative "MetadataTemplates".
            var baseDir = Path.GetDirectoryName(typeof(PluginLoaderModule).Assembly.Location) ?? string.Empty;
            var metadataTemplates = Path.Combine(baseDir, "MetadataTemplates");

            s.Services.AddSingleton<IOnvifXmlMetadataConverterFactory>(
                new OnvifXmlMetadataConverterFactory(metadataTemplates));
        });
        init.ValidateApplication(c =>
        {
            // Validation reads the same "Application" section that is bound to ApplicationOptions
            // above.
            SettingsPatch.CheckEnsurePluginName(c.Configuration.GetSection("Application"));
        });
    }
}
