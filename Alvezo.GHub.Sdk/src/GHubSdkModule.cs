/*
 * Connects a service to the GHub hub. Static helpers run before the host starts and handle
 * command-line switches, and InitializeModule registers the hub clients, options and HTTP
 * pipelines with dependency injection. ParseCommandLine decides whether the process exits or
 * starts normally. It exits after showing a stored token or ID, generating an ID, or writing
 * service configuration through ServiceConfigurator. GHubServiceRegistrationOptions is resolved
 * once and is the shared state that every hub client factory and the GHubHttpClient setup read.
 * When its NoHub is set, by switch, feature flag or a failed load, those clients resolve to null.
 * At run time, MainAsync hands control to the registered IHubConnection.
 */
using CommandLine;
using Alvezo.GHub.Sdk.Clients;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Handlers;
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.GHub.Sdk.Utils;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;
using Microsoft.FeatureManagement;

namespace Alvezo.GHub.Sdk
{
    /// <summary>
    /// Entry object for the module. The container builds it with the IHubConnection registered in
    /// InitializeModule, and the host calls MainAsync. Its static members run earlier, during
    /// command-line handling and service registration.
    /// </summary>
    public class GHubSdkModule : IMainEntry
    {
        private ILogger<GHubSdkModule> _logger;
        private readonly IHubConnection _hubConnection;

        public GHubSdkModule(ILogger<GHubSdkModule> logger, IHubConnection hubConnection)
        {
            _logger = logger;
            _hubConnection = hubConnection;
        }

        private static IGHubServiceConfigStorage CreateGHubServiceConfigStorage(IModuleInitializationBase init)
        {
            // One RealFileSystem instance is shared by the config store and by the
            // SecureStorageLocalMachine it wraps. Each call builds a new store, so
            // ParseCommandLine and the registration-options factory each get their own.
            var fs = new RealFileSystem(init.GetRequiredDefaultInterface<Shared.Modules.Ports.IDefaultLogger>().GetUninitializedFrameworkLogger<RealFileSystem>());
            return new GHubServiceConfigStorage(
                init.GetRequiredDefaultInterface<Shared.Modules.Ports.IDefaultLogger>().GetUninitializedFrameworkLogger<GHubServiceConfigStorage>(),
                new SecureStorageLocalMachine(
                    init.GetRequiredDefaultInterface<Shared.Modules.Ports.IDefaultLogger>().GetUninitializedFrameworkLogger<SecureStorageLocalMachine>(), fs), fs);
        }

        /// <returns>Returns CommandLineOptions object if all parameters are parsed successfully and null for errors.</returns>
        private static CommandLineOptions? GetCommandLineOptions()
        {
            // Reads the process arguments directly instead of taking them as a parameter.
            // ParseCommandLine and InitializeModule therefore each parse the same list
            // independently.
            var args = Environment.GetCommandLineArgs();

            // Fallback: allow -nohub / --nohub even if CommandLineParser skips it or doesn't recognize single-dash
            if (args.Contains("-nohub", StringComparer.OrdinalIgnoreCase))
            {
                // This shortcut returns an object with only NoHub set, so other switches given
                // alongside it are dropped. For example, '-nohub --show-service-id' prints nothing
                // and starts normally. The match compares whole elements, so '--nohub' is not
                // caught here and goes through the parser instead.
                return new CommandLineOptions { NoHub = true };
            }

            var parser = new Parser(settings =>
            {
                settings.AutoHelp = true;
                settings.HelpWriter = Console.Out;
                // Unknown arguments are tolerated because the same argument list also carries the
                // ServiceConfigParameters switches. Any UnknownOptionError that still appears is
                // filtered out below.
                settings.IgnoreUnknownArguments = true;
            });
            var parseResult = parser.ParseArguments<CommandLineOptions>(args);

            // Any error other than an unknown option makes the method return null, for example a
            // missing value for --generate-service-id. A --help request also surfaces as an error,
            // so its help text is written and then this path returns null as well.
            if (parseResult.Errors.Any())
            {
                var errors = parseResult.Errors.Where(x => x.Tag != ErrorType.UnknownOptionError);
                if (errors.Any())
                {
                    Console.WriteLine("Invalid parameters. Use --help to see available parameters");
                    foreach (var parseError in errors)
                    {
                        Console.WriteLine(parseError);
                    }
                    return null;
                }
            }

            // On success, switches that were not given keep the Default values declared in
            // CommandLineOptions.
            return parseResult.Value;
        }

        private static async Task<bool> GenerateServiceConfigParameters()
        {
            // Handles --generate-service-token. It parses the same arguments as
            // ServiceConfigParameters and builds its own loggers, file system, storage and
            // identity client outside dependency injection. It returns true only when
            // ConfigureAsync completes; parse errors and any exception give false.
            var args = Environment.GetCommandLineArgs();
            var parser = new Parser(settings =>
            {
                settings.AutoHelp = true;
                settings.HelpWriter = Console.Out;
                settings.IgnoreUnknownArguments = true;
            });
            var parseResult = parser.ParseArguments<ServiceConfigParameters>(args);

            if (parseResult.Errors.Any())
            {
                var errors = parseResult.Errors.Where(x => x.Tag != ErrorType.UnknownOptionError);
                if (errors.Any())
                {
                    Console.WriteLine("Invalid parameters. Use --help to see available parameters");
                    foreach (var parseError in errors)
                    {
                        Console.WriteLine(parseError);
                    }
                    return false;
                }
            }

            var workOrder = parseResult.Value;
            workOrder.Log();

            // When --service-path is absent, the folder of the running assembly is used instead.
            // If no folder can be derived from its location, the path is an empty string.
            if (string.IsNullOrEmpty(workOrder.ServicePath))
            {
                workOrder.ServicePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty;
                Trace.WriteLine($"--service-path is set to {workOrder.ServicePath}");
            }

            // Qualified so it names the Utils logger factory rather than the logging library's
            // type of the same name, which is also imported.
            var loggerFactory = new Utils.LoggerFactory();
            var fs = new RealFileSystem(loggerFactory.Create<RealFileSystem>());
            var storage = new GHubServiceConfigStorage(loggerFactory.Create<GHubServiceConfigStorage>(), new SecureStorageLocalMachine(loggerFactory.Create<SecureStorageLocalMachine>(), fs), fs);
            // A plain HttpClient with a default handler is used because no container exists on
            // this path. The named clients and the token handler registered in InitializeModule
            // are therefore not involved.
            var httpHandler = new HttpClientHandler();
            var httpClient = new HttpClient(httpHandler);
            var gIdentityClient = new GIdentityClient(loggerFactory.Create<GIdentityClient>(), httpClient);
            var configurator = new ServiceConfigurator(gIdentityClient, storage, loggerFactory.Create<ServiceConfigurator>());

            try
            {
                await configurator.ConfigureAsync(workOrder);
                Trace.WriteLine("Service configured succesfully");
                return true;
            }
            catch (Exception ex)
            {
                // Failures are written only to Trace; the caller learns of them solely through the
                // false result.
                Trace.WriteLine(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns Normal when the options are null (bad arguments or help). Token generation
        /// returns ExitImmediately. Any show or generate-id switch returns Exit after printing. For
        /// example, '--show-service-id --generate-service-id ABCD' prints the stored ID and a
        /// generated ID, then returns Exit.
        /// </summary>
        public static Shared.Modules.Enumerations.CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
        {
            var _logger = init.GetRequiredDefaultInterface<Shared.Modules.Ports.IDefaultLogger>().GetUninitializedFrameworkLogger<GHubSdkModule>();
            var commandLineOptions = GetCommandLineOptions();
            if (commandLineOptions == null)
            {
                return CommandLineParseResult.Normal;
            }

            if (commandLineOptions.GenerateServiceToken == true)
            {
                // Reading Result blocks this synchronous method until generation finishes. Exit
                // follows whatever the outcome.
                var result = GenerateServiceConfigParameters();
                if (result.Result == true)
                {
                    Console.WriteLine("Service Token generated successfull.");
                }
                else
                {
                    Console.WriteLine("Service Token generation failed.");
                }
                return CommandLineParseResult.ExitImmediately;
            }

            // The store is created even in standalone mode, but it is read only when NoHub is off.
            var configStorage = CreateGHubServiceConfigStorage(init);
            GHubServiceRegistrationOptions? cfg = null;
            // Text printed in place of a missing value. It becomes the standalone notice or the
            // load error's message. It stays 'unknown' if loading returned no config without
            // failing.
            string evaluate = "unknown";
            if (commandLineOptions.NoHub == true)
            {
                evaluate = "Service is running in the standalone mode.";
            }
            else
            {
                // Result wraps a failure in AggregateException, so evaluate receives that
                // wrapper's message.
                try
                {
                    cfg = configStorage.GetConfigAsync().Result;  // Not very nice to wait for the result at this position
                }
                catch (Exception ex)
                {
                    evaluate = ex.Message;
                }
            }

            if (commandLineOptions.ShowServiceToken == true)
            {
                Console.WriteLine($"Service Token: {cfg?.Token ?? evaluate}");
            }
            if (commandLineOptions.ShowServiceID == true)
            {
                // The null-conditional covers the whole chain. With no config, the ID falls back
                // to evaluate instead of printing an empty GUID.
                Console.WriteLine($"Service ID: {cfg?.Id.ToString() ?? evaluate}");
            }
            // Service4cc defaults to an empty string, so this branch runs only when
            // --generate-service-id was given a value. The ID is computed from that value alone,
            // without the stored configuration.
            if (!string.IsNullOrEmpty(commandLineOptions.Service4cc))
            {
                Console.WriteLine($"Generated Service ID: {Guids.CreateServiceId(commandLineOptions.Service4cc)}");
            }
            // Only the show switches end the run; otherwise the application starts normally.
            return commandLineOptions.ShowServiceToken || commandLineOptions.ShowServiceID || !string.IsNullOrEmpty(commandLineOptions.Service4cc)
                ? CommandLineParseResult.Exit : CommandLineParseResult.Normal;
        }

        /// <summary>
        /// Helper method to 
        /// read the "UIParameter" array from appsettings.json document section. 
        /// See "Documentation/GHub_Setup.md" file for structure.
        /// </summary>
        /// <returns>List of "UIParameter". Returns empty list if no section found.</returns>
        private static List<UIParameter> GetUIParameterFromAppsettings(IConfiguration configuration)
        {
            // Each child of the UIParameter array must hold a UIParams object. A child is skipped
            // silently if it lacks that object, if its Type does not parse as UITypes, or if its
            // Name is empty.
            var uiParamsArraySection = configuration.GetSection("UIParameter");

            var result = new List<UIParameter>();
            if (!uiParamsArraySection.Exists())
            {
                return result;
            }
            foreach (var uiParamSection in uiParamsArraySection.GetChildren())
            {
                var uiParamDetailSection = uiParamSection.GetSection("UIParams");
                if (uiParamDetailSection.Exists())
                {

                    var type = uiParamDetailSection.GetValue<string>("Type");
                    // Enum.TryParse without ignoreCase is case-sensitive and also accepts numeric
                    // strings. Type must therefore match a UITypes member name exactly or be a
                    // number.
                    if (Enum.TryParse<UITypes>(type, out var uiType))
                    {


                        var name = uiParamDetailSection.GetValue<string?>("Name") ?? string.Empty;
                        if (!string.IsNullOrEmpty(name))
                        {
                            var description = uiParamDetailSection.GetValue<string?>("Description") ?? string.Empty;
                            // Missing Port and UseHttps default to 0 and false, and missing text
                            // fields become empty strings. A non-numeric Port, or one outside
                            // 0–65535, makes GetValue throw. The caller catches this and discards
                            // the whole list, so for example Port '70000' leaves the built-in
                            // UIParams in place.
                            var port = uiParamDetailSection.GetValue<ushort>("Port");
                            var uriString = uiParamDetailSection.GetValue<string?>("Uri") ?? string.Empty;
                            var useHttps = uiParamDetailSection.GetValue<bool>("UseHttps");
                            var remoteEntryUri = uiParamDetailSection.GetValue<string?>("RemoteEntryUri") ?? string.Empty;
                            var imgSource = uiParamDetailSection.GetValue<string?>("ImageSource") ?? string.Empty;
                            var uiParam = new UIParameter(uiType, name, description, port, uriString, useHttps, remoteEntryUri, imgSource);
                            result.Add(uiParam);
                        }
                    }
                }
            }
            return result;
        }

        private static ProxyParameter? GetProxyParameterFromAppsettings(IConfiguration configuration)
        {
            // Returns null when Port is missing or negative, since the -1 default marks its
            // absence. A non-numeric Port throws to the caller. For example, Port 8443 with no
            // other keys gives a proxy with an empty DnsNameOrIp and UseHttps true, both coming
            // from the GetValue defaults.
            var proxySection = configuration.GetSection("ProxyParameter");
            if (proxySection == null) return null;
            var port = proxySection.GetValue<int>("Port", -1);
            if (port < 0) return null;
            var dnsNameOrIp = proxySection.GetValue<string>("DnsNameOrIp", string.Empty);
            if (dnsNameOrIp == null) return null;
            var useHttps = proxySection.GetValue<bool>("UseHttps", true);

            return new ProxyParameter(dnsNameOrIp, port, useHttps);
        }

        private static bool ReadUseValidation(IConfiguration config)
        {
            // An absent UseValidation key reads as false, because GetValue<bool> falls back to
            // default(bool).
            var hubSdkSection = config.GetSection("HubSDKConfig");
            if (hubSdkSection == null)
            {
                return true;
            }

            return hubSdkSection.GetValue<bool>("UseValidation");
        }

        // public and static because it is called from static Program
        // InitializeModule can be called multiple times during startup
        // so every time the setup should be the same
        public static void InitializeModule(IModuleInitialization init, GHubServiceConfig serviceConfig)
        {
            // The switches are parsed again here, independently of ParseCommandLine. A parse
            // failure gives null options, which means the hub is used and no config is printed.
            var commandLineOptions = GetCommandLineOptions();
            var logger = init.GetRequiredDefaultInterface<Shared.Modules.Ports.IDefaultLogger>().GetUninitializedFrameworkLogger<GHubSdkModule>();
            var runStandalone = commandLineOptions?.NoHub ?? false;
            if (runStandalone)
            {
                logger.LogWarning("Service is running in the standalone mode (Command line parameter --nohub)");
            }
            // Prints only the serviceConfig passed in, so appsettings overrides applied in the
            // GHubServiceConfig factory below are not shown. Printing does not stop startup.
            if (commandLineOptions != null && commandLineOptions.ShowServiceConfig == true)
            {
                Console.WriteLine($"Service Name: {serviceConfig?.Name}");
                Console.WriteLine($"Service Type: {serviceConfig?.Type}");
                Console.WriteLine($"Service Version: {serviceConfig?.Version}");
                Console.WriteLine($"Service FourCC: {serviceConfig?.FourCC}");
                Console.WriteLine($"Service API url: {serviceConfig?.APIurl}");
                Console.WriteLine($"Service UI url: {serviceConfig?.UIParams}");
                serviceConfig?.UIParams?.ForEach(param => { Console.WriteLine($"Service UIParam Name: {param.Name}"); });
            }
            // The lambdas capture runStandalone, logger, init and serviceConfig. The factory
            // delegates inside run later, when the container first resolves each service.
            init.RegisterServices(reg =>
            {
                // Feature management (for feature flags)
                reg.Services.AddFeatureManagement();

                // Register scoped CallerPermissionProfileService
                reg.Services.AddScoped<Interfaces.ICallerPermissionProfileService, CallerPermissionProfileService>();

                // Register Config Cache Service (Singleton for session-wide caching)
                reg.Services.AddSingleton<Interfaces.IConfigCacheService, ConfigCacheService>();

                // Register ServiceTokenAuthenticationHandler for HttpClient injection
                reg.Services.AddTransient<ServiceTokenAuthenticationHandler>();

                // Feature Flag Service
                reg.Services.AddSingleton<Services.IFeatureFlagService, Services.FeatureFlagService>();

                // Subscription Manager
                reg.Services.AddSingleton<Services.ISubscriptionManager, Services.SubscriptionManager>();

                // Add Controllers
                reg.AddLocalWebApiControllers<Controllers.HubHostController>();

                // Standalone mode is chosen when --nohub is set, when the feature flag disables
                // the connection, or when loading the stored registration fails. For example, with
                // the flag on and no switch, NoHub is true, a warning is logged and the stored
                // config is never read.
                reg.Services.AddSingleton<GHubServiceRegistrationOptions>(sp =>
                {
                    // Evaluate the feature flag at service provider build time
                    // (This happens once at startup when services are first resolved)
                    var featureFlagService = sp.GetRequiredService<Services.IFeatureFlagService>();

                    // Determine final runStandalone value (command line OR feature flag)
                    var finalRunStandalone = runStandalone || featureFlagService.IsHubConnectionDisabled();

                    // Log if feature flag is overriding settings
                    if (finalRunStandalone && !runStandalone)
                    {
                        logger.LogWarning("Service is running in the standalone mode (Feature flag 'DisableHubConnection' is enabled)");
                    }

                    var configStorage = CreateGHubServiceConfigStorage(init);
                    var options = new GHubServiceRegistrationOptions
                    {
                        NoHub = finalRunStandalone,
                    };
                    // Loading replaces the options object wholesale, so NoHub then comes from
                    // storage. Any exception from loading or from the empty Id or Token checks is
                    // logged and sets NoHub on whichever object options refers to at that moment.
                    if (!finalRunStandalone)
                    {
                        try
                        {
                            options = configStorage.GetConfigAsync().Result;  // Not very nice to wait for the result at this position

                            if (options.Id == Guid.Empty)
                            {
                                logger.LogErrorAndThrow("Service ID is empty");
                            }
                            if (string.IsNullOrEmpty(options.Token))
                            {
                                logger.LogErrorAndThrow("Service Token is empty");
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError("Failed to parse the configuration file. " + ex.Message);
                            options.NoHub = true;
                        }
                    }
                    return options;
                });

                // Starts from the serviceConfig passed to InitializeModule and applies appsettings
                // overrides through with expressions. Each override has its own try, so a bad
                // proxy section does not block the UI overrides, and the reverse. A failed
                // override keeps the previous value.
                reg.Services.AddSingleton<GHubServiceConfig>(sp =>
                {
                    var configuration = sp.GetRequiredService<IConfiguration>();
                    GHubServiceConfig modifiedServiceConfig = serviceConfig;
                    try
                    {
                        var proxyParameter = GetProxyParameterFromAppsettings(configuration);
                        if (proxyParameter != null)
                        {
                            modifiedServiceConfig = modifiedServiceConfig with
                            {
                                ProxyParams = proxyParameter
                            };
                        }
                        else
                        {
                            logger.LogWarning($"Cannot create proxy for service - no valid parameters found");
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex.Message);
                    }

                    // Override UI parameters from appsettings.json if any are configured
                    try
                    {
                        var configUIParams = GetUIParameterFromAppsettings(configuration);

                        if (configUIParams.Count == 0)
                        {
                            logger.LogInformation("No valid UI parameters found in app settings");
                        }
                        else
                        {
                            modifiedServiceConfig = modifiedServiceConfig with
                            {
                                UIParams = configUIParams
                            };
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex.Message);
                    }

                    return modifiedServiceConfig;
                });

                // This is the IHubConnection that the module's constructor receives and that
                // MainAsync drives.
                reg.Services.AddSingleton<IHubConnection, HttpHubConnection>();

                // In standalone mode the factory returns null, so consumers of IResourceClient
                // receive null. Otherwise the client wraps a new HubHttpClient over the named
                // GHubHttpClient, which carries ServiceTokenAuthenticationHandler.
                reg.Services.AddSingleton<IResourceClient>(sp =>
                {
                    var httpClientFactory = sp.GetRequiredService<IHttpClientFactory>();
                    var loggerFactory = sp.GetRequiredService<ILoggerFactory>();
                    var options = sp.GetRequiredService<GHubServiceRegistrationOptions>();

                    if (options.NoHub)
                    {
                        // Running in standalone mode
                        return null!;
                    }

                    // Use named HttpClient with ServiceTokenAuthenticationHandler
                    HttpClient httpClient = httpClientFactory.CreateClient("GHubHttpClient");
                    var hubHttpClient = new HubHttpClient(httpClient, loggerFactory.CreateLogger<HubHttpClient>());

                    return new ResourceClient(hubHttpClient, loggerFactory.CreateLogger<ResourceClient>());
                });

                // Built the same way as IResourceClient: null in standalone mode, otherwise a
                // ConfigStoreClient over a new HubHttpClient on the named GHubHttpClient.
                reg.Services.AddSingleton<IConfigStoreClient>(sp =>
                {
                    var httpClientFactory = sp.GetRequiredService<IHttpClientFactory>();
                    var loggerFactory = sp.GetRequiredService<ILoggerFactory>();
                    var options = sp.GetRequiredService<GHubServiceRegistrationOptions>();

                    if (options.NoHub)
                    {
                        // Running in standalone mode
                        return null!;
                    }

                    // Use named HttpClient with ServiceTokenAuthenticationHandler
                    HttpClient httpClient = httpClientFactory.CreateClient("GHubHttpClient");
                    var hubHttpClient = new HubHttpClient(httpClient, loggerFactory.CreateLogger<HubHttpClient>());

                    return new ConfigStoreClient(hubHttpClient, loggerFactory.CreateLogger<ConfigStoreClient>());
                });

                // Differs from the other two clients only in also passing the registration Id,
                // read from the same options singleton.
                reg.Services.AddSingleton<IServiceClient>(sp =>
                {
                    var httpClientFactory = sp.GetRequiredService<IHttpClientFactory>();
                    var loggerFactory = sp.GetRequiredService<ILoggerFactory>();
                    var options = sp.GetRequiredService<GHubServiceRegistrationOptions>();

                    if (options.NoHub)
                    {
                        // Running in standalone mode
                        return null!;
                    }

                    // Use named HttpClient with ServiceTokenAuthenticationHandler
                    HttpClient httpClient = httpClientFactory.CreateClient("GHubHttpClient");
                    var hubHttpClient = new HubHttpClient(httpClient, loggerFactory.CreateLogger<HubHttpClient>());

                    return new ServiceClient(hubHttpClient, options.Id, loggerFactory.CreateLogger<ServiceClient>());
                });

                // Configure ServiceHttpClient with ServiceTokenAuthenticationHandler for completion notifications
                // No BaseAddress - notifications must use full callback URLs from command payload
                reg.Services.AddHttpClient("ServiceHttpClient", client =>
                {
                    // With an infinite timeout, a callback request is bounded only by the
                    // cancellation token passed with it.
                    client.Timeout = Timeout.InfiniteTimeSpan;
                    // No BaseAddress configured - this client is only used for callbacks with full URLs
                })
                .AddHttpMessageHandler<ServiceTokenAuthenticationHandler>()
                .ConfigureDynamicSslValidation();

                // Configure named HttpClient for GHub with ServiceTokenAuthenticationHandler
                reg.Services.AddHttpClient("GHubHttpClient", (sp, client) =>
                 {
                     var options = sp.GetRequiredService<GHubServiceRegistrationOptions>();

                     if (!options.NoHub)
                     {
                         // Configure base URL and timeout for GHub commands and notifications
                         if (Uri.TryCreate(options.GHubHost, UriKind.Absolute, out var ghubUri) &&
                             (ghubUri.Scheme == Uri.UriSchemeHttp || ghubUri.Scheme == Uri.UriSchemeHttps))
                         {
                             client.BaseAddress = ghubUri;
                             client.Timeout = TimeSpan.FromMinutes(5);
                         }
                         else
                         {
                             logger.LogError($"GHubHost is invalid {options.GHubHost}");
                         }
                     }
                 })
                 .AddHttpMessageHandler<ServiceTokenAuthenticationHandler>()
                 .ConfigureDynamicSslValidation()
                 ;
            });
        }

        public async Task MainAsync(CancellationToken cancellationToken)
        {
            // Completes when RunAsync completes; the cancellation token is passed straight
            // through.
            await _hubConnection.RunAsync(cancellationToken);
        }
    }

    /// <summary>
    /// Command line parameters for the GHub SDK module.
    /// See "Documentation/GHub_Setup.md" file for details and update instructions.
    /// </summary>
    public class CommandLineOptions
    {
        /// <summary>
        /// Options use long names only. The single-dash '-nohub' form is caught by the shortcut in
        /// GetCommandLineOptions before the parser runs.
        /// </summary>
        [Option("show-service-id", Required = false, Default = false, HelpText = "Show Service ID. Usage --show-service-id")]
        public bool ShowServiceID { get; set; }

        [Option("show-service-token", Required = false, Default = false, HelpText = "Show Service Token. Usage --show-service-token")]
        public bool ShowServiceToken { get; set; }

        [Option("show-service-config", Required = false, Default = false, HelpText = "Show Service Config. Usage --show-service-config")]
        public bool ShowServiceConfig { get; set; }

        /// <summary>
        /// Also set by the '-nohub' shortcut, which returns before any other option is read.
        /// </summary>
        [Option("nohub", Required = false, Default = false, HelpText = "Run service in standalone mode (Without Geutebrück Hub connections). Usage --nohub or -nohub")]
        public bool NoHub { get; set; }

        [Option("generate-service-token", Required = false, Default = false, HelpText = "Generate Service Token. Usage --generate-service-token or -generate-service-token")]
        public bool GenerateServiceToken { get; set; }
        
        /// <summary>
        /// The empty default lets ParseCommandLine treat an empty value as not requested. When
        /// given, the value is passed unchanged to Guids.CreateServiceId.
        /// </summary>
        [Option("generate-service-id", Required = false, Default = "", HelpText = "Generate Service ID with <serviceFourCC>. Usage --generate-service-id ABCD")]
        public string Service4cc { get; set; } = string.Empty;
    }
}
