using Alvezo.Modules.Feature.MachineSettings.Commands;
using Alvezo.Modules.Feature.MachineSettings.Interfaces;
using Alvezo.Modules.Feature.MachineSettings.Options;
using Alvezo.Modules.Feature.MachineSettings.Paths;
using Alvezo.Modules.Feature.MachineSettings.Services;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.MachineSettings
{
    /// <summary>
    /// Feature module for machine-specific configuration settings.
    /// This module applies machine-specific overrides on top of the base configuration.
    /// </summary>
    [ModulePriority(PriorityModuleInit.Higher, PriorityModuleRegisterConfig.Normal)]
    public class FeatureMachineSettings : IMainEntry
    {
        private readonly IConfiguration _configuration;
        private readonly MachineSettingsOptions _options;
        private readonly ILogger<FeatureMachineSettings> _logger;
        
        // Static storage for constructor-provided options
        private static MachineSettingsOptions? _constructorOptions;
        
        /// <summary>
        /// Constructor for DI - options are injected via IOptions pattern
        /// </summary>
        public FeatureMachineSettings(
            IConfiguration configuration,
            IOptions<MachineSettingsOptions> options,
            ILogger<FeatureMachineSettings> logger)
        {
            _configuration = configuration;
            // Use constructor-provided options if available, otherwise use DI-injected options
            _options = _constructorOptions ?? options.Value;
            _logger = logger;
        }

        /// <summary>
        /// Creates options object for fluent configuration
        /// </summary>
        public static MachineSettingsOptions WithApplicationName(string applicationName)
        {
            return new MachineSettingsOptions { ApplicationName = applicationName };
        }

        /// <summary>
        /// Creates options with all settings
        /// </summary>
        public static MachineSettingsOptions CreateOptions(
            string? applicationName = null,
            bool autoSyncTemplate = true,
            bool autoInitialize = true)
        {
            return new MachineSettingsOptions
            {
                ApplicationName = applicationName,
                AutoSyncTemplate = autoSyncTemplate,
                AutoInitialize = autoInitialize
            };
        }

        /// <summary>
        /// Main entry point - the configuration is now automatically loaded during ConfigureHost.
        /// This method can be used for any post-startup initialization or logging.
        /// </summary>
        public Task MainAsync(CancellationToken token = default)
        {
            // The machine settings configuration is now automatically loaded and merged
            // during the ConfigureHost phase by the ConfigureHost method below.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Parses command line arguments for machine settings commands
        /// </summary>
        public static CommandLineParseResult ParseCommandLine(
            IModuleInitializationBase init)
        {
            var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureMachineSettings>();
            var args = Environment.GetCommandLineArgs();
            
            // Check if any machine settings commands are present
            if (!MachineSettingsCommandHandler.HasCommands(args))
            {
                return CommandLineParseResult.NotHandled;
            }
            
            // Create a minimal service for command processing
            var options = _constructorOptions ?? new MachineSettingsOptions();
            var machineSettings = new MachineSettingsService(options);
            var commandHandler = new MachineSettingsCommandHandler(machineSettings);
            
            var result = commandHandler.ParseAndExecute(args);
            
            // Any result not listed, including an unknown future value, maps to NotHandled so
            // startup carries on as normal.
            return result switch
            {
                MachineSettingsCommandResult.CommandsHandled => CommandLineParseResult.Handled,
                MachineSettingsCommandResult.CommandsHandledContinue => CommandLineParseResult.HandledContinue,
                MachineSettingsCommandResult.ErrorOccurred => CommandLineParseResult.Error,
                _ => CommandLineParseResult.NotHandled
            };
        }

        /// <summary>
        /// Called to initialize the module during host setup
        /// </summary>
        public static void InitializeModule(
            IModuleInitialization init)
        {
            var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureMachineSettings>();
            
            logger.LogTrace("Initializing Machine Settings feature module");
            
            init.ConfigureHost(ConfigureHost);
            init.RegisterServices(RegisterServices);
        }

        /// <summary>
        /// Called to configure specific module options
        /// </summary>
        public static void Configure(MachineSettingsOptions options)
        {
            // This is static, so it is shared by every host in the process, and the last call
            // wins. ParseCommandLine, ConfigureHost and RegisterServices all read it, so it has to
            // be set before any of them run.
            _constructorOptions = options;
        }

        /// <summary>
        /// Configure the host to automatically load and merge machine-specific settings
        /// This is called during ConfigureHost phase with full access to host context and services
        /// </summary>
        private static void ConfigureHost(IHostConfiguration hostConfig)
        {
            // Configure the host to load and merge machine settings
            // This happens during host configuration, before the app starts
            hostConfig.HostBuilder.ConfigureAppConfiguration((context, config) =>
            {
                // Get options from constructor or use defaults
                var options = _constructorOptions ?? new MachineSettingsOptions();
                // An empty or whitespace name falls back to the parameterless paths constructor,
                // the same rule MachineSettingsService uses, so both resolve the same files.
                var paths = string.IsNullOrWhiteSpace(options.ApplicationName)
                    ? new MachineSettingsPaths()
                    : new MachineSettingsPaths(options.ApplicationName);
                
                // Ensure directories exist if auto-initialize is enabled
                if (options.AutoInitialize)
                {
                    paths.EnsureDirectoryExists();
                    
                    // Create default machine settings file if it doesn't exist
                    if (!paths.MachineSettingsExists)
                    {
                        // The content holds a // comment, which System.Text.Json rejects by
                        // default. The configuration JSON provider accepts comments, so the file
                        // still loads as an empty object.
                        var defaultContent = "{\n  // Machine-specific configuration overrides\n}\n";
                        System.IO.File.WriteAllText(paths.MachineSettingsFilePath, defaultContent);
                    }
                }
                
                // Sync template if needed
                if (options.AutoSyncTemplate && paths.OriginalAppSettingsExists)
                {
                    var service = new MachineSettingsService(options);
                    service.SyncTemplate();
                }
                
                // Add machine settings as later source (overrides base configuration)
                if (paths.MachineSettingsExists)
                {
                    // With reloadOnChange, edits made while the app runs flow into IConfiguration.
                    // They do not flow into the options snapshot this class captured at
                    // construction.
                    config.AddJsonFile(paths.MachineSettingsFilePath, optional: true, reloadOnChange: true);
                }
            });

            // Also add the configuration warning service to host services
            hostConfig.HostBuilder.ConfigureServices((context, services) =>
            {
                // Add a service to display warnings about configuration issues
                services.AddHostedService<ConfigurationWarningService>(sp =>
                {
                    // Get options from constructor or use defaults
                    var opts = _constructorOptions ?? new MachineSettingsOptions();
                    return new ConfigurationWarningService(opts, sp.GetRequiredService<ILogger<FeatureMachineSettings>>());
                });
            });
        }

        private static void RegisterServices(IServiceRegistration reg)
        {
            var services = reg.Services;
            var configuration = reg.Configuration;

            // Bind options from configuration (appsettings.json [MachineSettings] section)
            services.Configure<MachineSettingsOptions>(
                configuration.GetSection(MachineSettingsOptions.SectionKey));
            
            // Override with constructor-provided options if available
            if (_constructorOptions != null)
            {
                // PostConfigure runs after binding, so these flags always replace the bound
                // values. ApplicationName is the only exception: it is kept from appsettings when
                // the static name is blank.
                services.PostConfigure<MachineSettingsOptions>(opts =>
                {
                    // Only override non-default values from constructor
                    if (!string.IsNullOrWhiteSpace(_constructorOptions.ApplicationName))
                        opts.ApplicationName = _constructorOptions.ApplicationName;
                    
                    opts.AutoInitialize = _constructorOptions.AutoInitialize;
                    opts.AutoSyncTemplate = _constructorOptions.AutoSyncTemplate;
                    opts.ShowConfigOnStartup = _constructorOptions.ShowConfigOnStartup;
                    opts.ShowOnlyChangedValues = _constructorOptions.ShowOnlyChangedValues;
                });
            }

            // Register the machine settings service
            services.AddSingleton<IMachineSettingsService>(sp =>
            {
                var opts = sp.GetRequiredService<IOptions<MachineSettingsOptions>>().Value;
                var config = sp.GetRequiredService<IConfiguration>();
                return new MachineSettingsService(opts, config);
            });

            // Register the configuration display service if requested
            var args = Environment.GetCommandLineArgs();
            // The display service is registered either by the command-line flag, compared
            // case-insensitively, or by static options. ShowConfigOnStartup set only in
            // appsettings does not register it.
            if (args.Any(a => a.Equals("--show-config-startup", StringComparison.OrdinalIgnoreCase)) ||
                _constructorOptions?.ShowConfigOnStartup == true)
            {
                services.AddHostedService<ConfigurationDisplayService>();
            }
        }

        /// <summary>
        /// Hosted service to display configuration information on startup
        /// </summary>
        private class ConfigurationDisplayService : IHostedService
        {
            private readonly IConfiguration _configuration;
            private readonly IMachineSettingsService _machineSettings;
            private readonly IOptions<MachineSettingsOptions> _options;

            public ConfigurationDisplayService(
                IConfiguration configuration,
                IMachineSettingsService machineSettings,
                IOptions<MachineSettingsOptions> options)
            {
                _configuration = configuration;
                _machineSettings = machineSettings;
                _options = options;
            }

            public Task StartAsync(CancellationToken cancellationToken)
            {
                System.Console.WriteLine();
                System.Console.ForegroundColor = ConsoleColor.Cyan;
                System.Console.WriteLine("=== Configuration Debug View ===");
                System.Console.ResetColor();
                System.Console.WriteLine();

                // This reads the bound IOptions, which can differ from the static options that
                // decided whether the service is registered.
                if (_options.Value.ShowOnlyChangedValues)
                {
                    // Only keys whose string value differs from the shipped file, or that are
                    // missing from it, are listed. Overrides equal to the default are left out.
                    var changedValues = _machineSettings.GetChangedValues();
                    System.Console.WriteLine("Changed Values:");
                    foreach (var kvp in changedValues.OrderBy(k => k.Key))
                    {
                        System.Console.WriteLine($"  {kvp.Key} = {kvp.Value}");
                    }
                }
                else
                {
                    System.Console.WriteLine(_machineSettings.GetConfigurationDebugView());
                }

                System.Console.WriteLine();
                return Task.CompletedTask;
            }

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        /// <summary>
        /// Hosted service to display configuration warnings on startup
        /// </summary>
        private class ConfigurationWarningService : IHostedService
        {
            private readonly MachineSettingsOptions _options;
            private readonly ILogger<FeatureMachineSettings> _logger;

            public ConfigurationWarningService(
                MachineSettingsOptions options,
                ILogger<FeatureMachineSettings> logger)
            {
                _options = options;
                _logger = logger;
            }

            public Task StartAsync(CancellationToken cancellationToken)
            {
                var paths = string.IsNullOrWhiteSpace(_options.ApplicationName)
                    ? new MachineSettingsPaths()
                    : new MachineSettingsPaths(_options.ApplicationName);

                // Check if machine settings file contains any properties not defined in base configuration
                if (paths.MachineSettingsExists && paths.OriginalAppSettingsExists)
                {
                    var service = new MachineSettingsService(_options);
                    var baseValues = service.GetBaseValues();
                    var machineValues = service.GetMachineValues();
                    
                    var unknownProperties = new List<string>();
                    foreach (var key in machineValues.Keys)
                    {
                        // Both dictionaries use case-insensitive keys, so a key differing from the
                        // base only in case is not reported as unknown.
                        if (!baseValues.ContainsKey(key))
                        {
                            unknownProperties.Add(key);
                        }
                    }
                    
                    if (unknownProperties.Count > 0)
                    {
                        _logger.LogWarning(
                            "Machine configuration contains {UnknownPropertyCount} unknown properties not defined in base configuration:",
                            unknownProperties.Count);
                        
                        foreach (var prop in unknownProperties.OrderBy(p => p))
                        {
                            // FlattenConfiguration drops null values, so the "(null)" fallback
                            // only guards the lookup.
                            _logger.LogWarning("  [{UnknownProperty}] = {Value}", prop, machineValues[prop] ?? "(null)");
                        }
                    }
                }

                return Task.CompletedTask;
            }

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
