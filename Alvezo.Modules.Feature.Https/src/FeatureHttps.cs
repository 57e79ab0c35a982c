/*
 * Wires HTTPS into the host, from command-line handling to certificate authentication. The static
 * InitializeModule runs first: it checks for HTTPS commands and for an appsettings switch that
 * turns HTTPS off, then registers services, host and Kestrel setup, and request-pipeline
 * callbacks. Once services exist, the constructor loads certificates from configured stores into
 * one shared ICertificateList. Kestrel setup, the certificate authentication options and the named
 * HTTP client handlers all read that list. The static IsDevelopmentMode, IsHttpsFeatureDisabled
 * and LocalServiceProvider carry state between the static callbacks and the instance.
 */
using System.Net.Security;
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Alvezo.Modules.Feature.Https.Adapters;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Enumerations;
using Alvezo.Modules.Feature.Https.Helper;
using Alvezo.Modules.Feature.Https.Implementations;
using Alvezo.Modules.Feature.Https.Interfaces;
using Alvezo.Modules.Feature.Https.Ports;
using Alvezo.Modules.Feature.Https.Constants;
using Alvezo.Modules.Feature.Https.HttpsCommand;
using Alvezo.Modules.Feature.Https.Services;
using Alvezo.Modules.Feature.Https.Services.Impl;
using Alvezo.Modules.Attributes;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Connections;

namespace Alvezo.Modules.Feature.Https
{
    [ModuleVersionRequired(0, 6, 0)]
    [ModulePriorityAttribute(PriorityModuleInit.StartBefore, PriorityModuleRegisterConfig.StartBefore)]
    public class FeatureHttps : IMainEntry
    {
        /// <summary>
        /// Used by GetHttpsSslFromStoreForClientCheckGlobalList to create a loader for the store
        /// named in a certificate config; each loader is disposed after one lookup.
        /// </summary>
        private readonly ICertificateLoaderFactory _certLoaderFac;
        /// <summary>
        /// Static copy of the provider passed to the constructor, for the static
        /// ConfigureCertAuthAndAddCertificate callback, which has no instance. While it is null,
        /// that callback leaves the certificate options untouched.
        /// </summary>
        private static IServiceProvider? LocalServiceProvider { get; set; }


        /// <summary>
        /// Set from the host environment inside the ConfigureServices callback and read by
        /// GetCertificateAuthenticationConfig; it stays false until that callback has run.
        /// </summary>
        public static bool IsDevelopmentMode { get; set; }
        /// <summary>
        /// Set by DisableHttpsFeature when appsettings selects DisableHttpsUseHttp; the constructor
        /// then skips all certificate loading.
        /// </summary>
        public static bool IsHttpsFeatureDisabled { get; set; }


        /// <summary>
        /// A failed store lookup for a configured client or server-validation certificate throws
        /// ArgumentException from LoadCertificates, so resolving this module then fails.
        /// </summary>
        public FeatureHttps(IHostEnvironment env, IServiceProvider serviceProvider, ICertificateLoaderFactory certLoaderFac)
        {
            _certLoaderFac = certLoaderFac;
            LocalServiceProvider = serviceProvider;

            // The development flag decides, together with UseConfiguredCertificates, whether store
            // certificates are added or developer certificates alone are used.
            if(!IsHttpsFeatureDisabled) LoadCertificates(env.IsDevelopment(), serviceProvider);
        }

        /// <summary>
        /// All of the module's work happens in the constructor and the registration callbacks, so
        /// nothing is left to run here.
        /// </summary>
        public Task MainAsync(CancellationToken token = default)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reads the process arguments through Environment.GetCommandLineArgs rather than through
        /// init, and maps the command result to a startup decision.
        /// </summary>
        public static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
        {
            var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureHttps>();
                
            // The second constructor argument is passed as null here.
            var commandsModule = new HttpsCommands(logger, null);
            var result = commandsModule.ParseCommandLineAndExecuteCommands(Environment.GetCommandLineArgs());
            switch (result)
            {
                // No HTTPS command was given, so startup proceeds normally.
                case HttpsCommandsResult.NoCommands:
                    return CommandLineParseResult.Continue;
                case HttpsCommandsResult.ErrorOccurred:
                    return CommandLineParseResult.ErrorOccurred;
                // Any other result means a command was handled, so the application is told to
                // exit.
                default:
                    return CommandLineParseResult.Exit;
            }
        }

        /// <summary>
        /// With the disable-configured-certificates argument, only the required services, the
        /// appsettings check and IsDevelopmentMode take effect. Host, Kestrel and pipeline setup
        /// and the full service registration are skipped in that case. If appsettings disables
        /// HTTPS, only the required services and a warning are registered.
        /// </summary>
        public static void InitializeModule(IModuleInitialization init)
        {
            var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureHttps>();

            var result = HttpsCommandsResult.NoCommands;
            if (FeatureHttpCommandLineArguments.HasDisableConfiguredCertificatesCommand(Environment.GetCommandLineArgs()))
            {
                result = HttpsCommandsResult.DisableConfiguredCertificates;
            }

            if (result is not (HttpsCommandsResult.NoCommands or HttpsCommandsResult.DisableConfiguredCertificates)) return;

            // Registered before the appsettings check, so the client factory, keep-alive options
            // and ICertificateLoaderFactory exist even when HTTPS is disabled; the constructor
            // depends on that factory in every path.
            init.RegisterServices(RegisterRequiredServices);

            // Reads appsettings through the static loader, not through IOptions; no service
            // provider is available at this stage.
            var httpsDisabled = IsHttpsDisabledInAppsettings(logger);
            if (httpsDisabled)
            {
                DisableHttpsFeature(init);
                return;
            }

            if (result != HttpsCommandsResult.DisableConfiguredCertificates)
            {
                init.ConfigureHost(ConfigureHost);
                init.RegisterServices(RegisterServices);
            }

            // IsDevelopmentMode is set in both command paths, but middleware is added only when no
            // disable command was given.
            init.ConfigureServices(serviceConfig =>
            {
                IsDevelopmentMode = serviceConfig.HostEnvironment.IsDevelopment();
                if (result != HttpsCommandsResult.DisableConfiguredCertificates) ConfigureServices(serviceConfig);
            });
        }

        /// <summary>
        /// The empty Configure call registers HttpsClientHelperOptions even when RegisterHttpClient
        /// never runs, as in the disabled or command paths.
        /// </summary>
        private static void RegisterRequiredServices(IServiceRegistration reg)
        {
            var s = reg.Services;
            s.AddSingleton<ICoreFrameworkHttpsClientFactory, CoreFrameworkHttpsClientFactory>();
            s.Configure<HttpsClientHelperOptions>(options =>
            {
            });

            // Both keep-alive configs bind to the configuration section named by their RootKey.
            s.AddOptions<KeepAliveServerConfig>()
                .BindConfiguration(KeepAliveServerConfig.RootKey);
            s.AddOptions<KeepAliveClientConfig>()
                .BindConfiguration(KeepAliveClientConfig.RootKey);
            s.AddSingleton<ICertificateLoaderFactory, CertStoreAccessor>();
        }

        /// <summary>
        /// Returns true only when the section exists and UseConfiguredCertificates is
        /// DisableHttpsUseHttp; a missing section leaves HTTPS on.
        /// </summary>
        public static bool IsHttpsDisabledInAppsettings(ILogger? logger = null)
        {
            var httpsDefaultConfig = HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings(logger);
            if (httpsDefaultConfig != null && httpsDefaultConfig.UseConfiguredCertificates == UseCertificates.DisableHttpsUseHttp) return true;
            return false;
        }

        /// <summary>
        /// Returns true only for ForceUsage; a missing section gives false.
        /// IsHttpClientToServerAuthenticationEnabled instead treats a null options value as
        /// enabled.
        /// </summary>
        public static bool IsUseHttpClientServerAuthenticationEnabledInAppsettings()
        {
            var httpsDefaultConfig = HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings();
            if (httpsDefaultConfig != null && httpsDefaultConfig.UseHttpClientToServerAuthentication == UseHttpClientToServerAuthentication.ForceUsage) return true;
            return false;
        }

        /// <summary>
        /// Same rule as above for server SSL certificate validation: only ForceUsage in an existing
        /// section yields true.
        /// </summary>
        public static bool IsUseUseSslHttpClientToServerCertificateValidationEnabledInAppsettings()
        {
            var httpsDefaultConfig = HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings();
            if (httpsDefaultConfig != null && httpsDefaultConfig.UseValidateCorrectServerSslCert == UseValidateCorrectServerSslCert.ForceUsage) return true;
            return false;
        }

        /// <summary>
        /// Sets the flag at once, during initialization, while the warning is logged later when
        /// services are configured. The warning uses the CertStore logger category.
        /// </summary>
        private static void DisableHttpsFeature(IModuleInitialization init)
        {
            IsHttpsFeatureDisabled = true;
            init.ConfigureServices(serviceConfig =>
            {
                var logger = serviceConfig.ApplicationServices.GetRequiredService<ILogger<CertStore>>();
                logger.LogWarning("!!! WARNING: DISABLED HTTPS FEATURE BY HTTPSDEFAULT CONFIG IN APPSETTINGS.JSON");
            });
        }

        /// <summary>
        /// Authentication is added before authorization so that the principal set in
        /// OnCertificateValidated exists when authorization runs.
        /// </summary>
        private static void ConfigureServices(IServiceConfiguration serviceConfig)
        {
            var provider = serviceConfig.ApplicationServices;
            var pipeline = serviceConfig.RequestPipeline;
            pipeline.UseHttpsRedirection();
            pipeline.UseAuthentication();
            pipeline.UseAuthorization();
            HttpsDefaultConfigLoader.LoadAndInit(pipeline, provider);
        }

        /// <summary>
        /// Only the enabled flag is used here. A missing certificate section just logs a warning,
        /// and a failed store lookup in AddCertificateToGlobalClientAuthList adds nothing. The two
        /// client methods below throw instead in that case.
        /// </summary>
        private void ReadAuthenticationCertificatesAndAddToGlobalList(IServiceProvider serviceProvider)
        {
            var (enabled, required) = GetCertificateAuthenticationConfig(serviceProvider);
            if (!enabled)
            {
                GetLogger(serviceProvider).LogWarning("Certificate authentication disabled by https default settings");
                return;
            }

            GetLogger(serviceProvider).LogInformation("Reading Certificate Authentication Config");

            var certConfig = serviceProvider.GetRequiredService<IOptions<HttpsCertificateAuthenticationConfig>>().Value;
            if (certConfig != null && certConfig.Certificate != null)
            {
                GetLogger(serviceProvider).LogInformation("Adding Certificate To Global Client Authentication List according to Certificate Authentication Config");
                AddCertificateToGlobalClientAuthList(serviceProvider, certConfig);
            }
            else
            {
                GetLogger(serviceProvider).LogWarning("Failed to read Certificate Authentication Config");
            }
        }

        /// <summary>
        /// Runs only when client-to-server authentication is ForceUsage or the options value is
        /// null. A config without a certificate is skipped with no log. The loaded certificate is
        /// stored as AuthClientSendToServer, which HTTP client handlers later attach.
        /// </summary>
        private void ReadClientAuthenticationCertificatesAndAddToGlobalList(IServiceProvider serviceProvider)
        {
            var enabled = IsHttpClientToServerAuthenticationEnabled(serviceProvider);
            if (!enabled)
            {
                GetLogger(serviceProvider).LogWarning("Certificate http client to server authentication disabled by https default settings");
                return;
            }

            var certConfig = serviceProvider.GetRequiredService<IOptions<HttpClientToServerAuthCertificateConfig>>().Value;
            if (certConfig != null && certConfig.Certificate != null)
            {
                // The certificate config is serialized only for the log messages below.
                var jsonConfig = JsonSerializer.Serialize(certConfig.Certificate);

                var logger = GetLogger(serviceProvider);
                
                var cert = GetHttpsSslFromStoreForClientCheckGlobalList(certConfig.Certificate);

                if (cert != null)
                {
                    logger.LogTrace("Loaded http client certificate from internal store: {jsonConfig}", jsonConfig);
                }
                else
                {
                    logger.LogError("Failed to load http client certificate from internal store: {jsonConfig}", jsonConfig);
                    // This exception propagates out of the constructor, so a configured but
                    // unloadable client certificate stops startup.
                    throw new ArgumentException("Couldn't load http client auth certificate from internal store");
                }

                serviceProvider.GetRequiredService<ICertificateList>().AddCertificate(CertType.AuthClientSendToServer, new CertAndConfig(cert, certConfig));
                logger.LogTrace("Added http client certificate to internal store");
            }
        }

        /// <summary>
        /// Same flow as the client certificate method: the certificate stored as ValidateServerSsl,
        /// and a failed lookup throws ArgumentException.
        /// </summary>
        private void ReadHttpSslForClientCheckGlobalList(IServiceProvider serviceProvider)
        {
            var enabled = IsUseValidateCorrectServerSslCertEnabled(serviceProvider);
            if (!enabled)
            {
                GetLogger(serviceProvider).LogWarning("Client checking the correct server ssl certificate is disabled by https default settings");
                return;
            }

            var certConfig = serviceProvider.GetRequiredService<IOptions<HttpsValidateCorrectServerSslCertConfig>>().Value;
            if (certConfig != null && certConfig.Certificate != null)
            {
                var jsonConfig = JsonSerializer.Serialize(certConfig.Certificate);

                var logger = GetLogger(serviceProvider);

                var cert = GetHttpsSslFromStoreForClientCheckGlobalList(certConfig.Certificate);

                if (cert != null)
                {
                    logger.LogTrace("Loaded http client to check server ssl certificate from internal store: {jsonConfig}", jsonConfig);
                }
                else
                {
                    logger.LogError("Failed to load http client to check server ssl certificate from internal store: {jsonConfig}", jsonConfig);
                    throw new ArgumentException("Couldn't load http client to check server ssl certificate from internal store");
                }

                serviceProvider.GetRequiredService<ICertificateList>().AddCertificate(CertType.ValidateServerSsl, new CertAndConfig(cert, certConfig));
                
                logger.LogTrace("Added http client to check server ssl to internal store");
            }
        }

        /// <summary>
        /// A null options value yields (true, true), enabled and required. Otherwise
        /// HttpsConfigHelpers decides from the static IsDevelopmentMode and the configured mode.
        /// </summary>
        private static (bool enabled, bool required) GetCertificateAuthenticationConfig(IServiceProvider serviceProvider)
        {
            var httpsDefaultConfig = serviceProvider.GetRequiredService<IOptions<HttpsDefaultConfig>>().Value;
            if(httpsDefaultConfig == null) return (true, true);
            
            var (enabled, required) = HttpsConfigHelpers.UseCertificateAuth(IsDevelopmentMode, httpsDefaultConfig.UseCertificateAuthentication);
            return (enabled, required);
        }

        private static bool IsHttpClientToServerAuthenticationEnabled(IServiceProvider serviceProvider)
        {
            var httpsDefaultConfig = serviceProvider.GetRequiredService<IOptions<HttpsDefaultConfig>>().Value;
            if (httpsDefaultConfig == null) return true;

            return httpsDefaultConfig.UseHttpClientToServerAuthentication == UseHttpClientToServerAuthentication.ForceUsage;
        }

        private static bool IsUseValidateCorrectServerSslCertEnabled(IServiceProvider serviceProvider)
        {
            var httpsDefaultConfig = serviceProvider.GetRequiredService<IOptions<HttpsDefaultConfig>>().Value;
            if (httpsDefaultConfig == null) return true;

            return httpsDefaultConfig.UseValidateCorrectServerSslCert == UseValidateCorrectServerSslCert.ForceUsage;
        }

        /// <summary>
        /// HttpsConfigHelpers combines the development flag with the setting. Only when it returns
        /// true does CertStore add the configured store certificates.
        /// </summary>
        private static void ReadCertificatesAndAddToGlobalList(bool isDevelopment, IServiceProvider serviceProvider, UseCertificates useCertificatesSetting)
        {
            var useConfiguredCertificates = HttpsConfigHelpers.UseConfiguredCertificates(isDevelopment, useCertificatesSetting);

            if (useConfiguredCertificates)
            {
                CertStore.AddToCertificateListIfConfigured(serviceProvider);
            }
            else
            {
                GetLogger(serviceProvider).LogInformation("Using developer certificates only");
            }
        }

        private static ILogger<FeatureHttps> GetLogger(IServiceProvider provider)
        {
            return provider.GetRequiredService<ILogger<FeatureHttps>>();
        }
        /// <summary>
        /// Falls back to NotInDev when the options value is null.
        /// </summary>
        private static UseCertificates GetCertificateUsageSettings(IServiceProvider serviceProvider)
        {
            var config = serviceProvider.GetRequiredService<IOptions<HttpsDefaultConfig>>().Value;
            return config?.UseConfiguredCertificates ?? UseCertificates.NotInDev;
        }

        private static void RegisterServices(IServiceRegistration s)
        {
            var services = s.Services;
            services.AddSingleton<IGetHttpClient, Adapters.HttpClientFactory>();
            services.AddSingleton<IHttpsCertificates, HttpsCertificateList>();
            // Forwards to the IHttpsCertificates singleton, so both interfaces share one
            // HttpsCertificateList instance.
            services.AddSingleton<IHttpsBuildCertificateCollection>(provider => provider.GetRequiredService<IHttpsCertificates>());
            services.AddSingleton<IGetDefaultHttpMessageHandler>(h =>
                new GetDefaultHttpMessageHandler(h));

            // The auth client and the default client both get certificate-aware primary handlers
            // through RegisterHttpClient.
            RegisterHttpClient(services, HttpsConstants.HttpClientAuth);
            RegisterHttpClient(services, CoreFrameworkHttpsClientFactory.DefaultHttpClientName);

            // Binds each config type to its own root key; the Read methods and Kestrel setup later
            // resolve these options.
            s.ConfigurationHelper.Configure<HttpsDefaultConfig>(HttpsDefaultConfig.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpsStoreCertConfig>(HttpsStoreCertConfig.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpsStoreCertConfigBase>(HttpsStoreCertConfigBase.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpsCertificateAuthenticationConfig>(HttpsCertificateAuthenticationConfig.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpsAuthCertConfig>(HttpsAuthCertConfig.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpClientToServerAuthCertificateConfig>(HttpClientToServerAuthCertificateConfig.DefaultRootKey);
            s.ConfigurationHelper.Configure<HttpsValidateCorrectServerSslCertConfig>(HttpsValidateCorrectServerSslCertConfig.DefaultRootKey);
            EnableAuthenticationAddAuthCertificate(s);
        }

        /// <summary>
        /// The primary handler is built from the provider that creates the client, and the name is
        /// recorded in HttpsClientHelperOptions.RegisteredClientNames.
        /// </summary>
        public static void RegisterHttpClient(IServiceCollection services, string httpClientName)
        {
            services.AddHttpClient(httpClientName).ConfigurePrimaryHttpMessageHandler(localServices =>
            {
                var handler = HttpClientPrimaryMessageHandler(localServices);
                return handler;
            });

            services.Configure<HttpsClientHelperOptions>(options =>
            {
                options.RegisteredClientNames.Add(httpClientName);
            });

        }

        /// <summary>
        /// Client certificates are attached only when appsettings says ForceUsage; otherwise null
        /// is passed. ToArray copies the list at creation time, so certificates added later reach
        /// only handlers built afterwards.
        /// </summary>
        public static HttpMessageHandler HttpClientPrimaryMessageHandler(IServiceProvider services)
        {
            var defaultConfig = services.GetRequiredService<IOptions<HttpsDefaultConfig>>();
            var logger = services.GetRequiredService<ILogger<FeatureHttps>>();
            var clientCertList = services.GetRequiredService<IHttpClientToServerAuthenticationCertificates>();
            var handler = HttpsClientDefaultHandler.Create(defaultConfig, logger, clientCertList, IsUseHttpClientServerAuthenticationEnabledInAppsettings() ? new X509Certificate2Collection(clientCertList.HttpClientCertificates.ToArray()) : null);
            return handler;
        }

        /// <summary>
        /// Builds the same server-certificate validation callback used by the default handler but
        /// passes null for the client certificate collection, for callers that create their own
        /// handler.
        /// </summary>
        public static Func<HttpRequestMessage, X509Certificate2, X509Chain?, SslPolicyErrors, bool> NewServerCertificateCustomValidationCallback(IServiceProvider services)
        {
            var defaultConfig = services.GetRequiredService<IOptions<HttpsDefaultConfig>>();
            var logger = services.GetRequiredService<ILogger<FeatureHttps>>();
            var clientCertList = services.GetRequiredService<IHttpClientToServerAuthenticationCertificates>();

            return HttpsClientDefaultHandler.GenerateServerCertificateValidationCallback(defaultConfig, logger, clientCertList, null);
        }

        /// <summary>
        /// Exposes the static handler and callback factories through IGetDefaultHttpMessageHandler.
        /// Each call builds a new instance from the captured provider.
        /// </summary>
        public class GetDefaultHttpMessageHandler : IGetDefaultHttpMessageHandler
        {
            private readonly IServiceProvider _services;

            public GetDefaultHttpMessageHandler(IServiceProvider services)
            {
                _services = services;
            }

            public HttpMessageHandler GetNewDefaultHandler()
            {
                return HttpClientPrimaryMessageHandler(_services);
            }

            public Func<HttpRequestMessage, X509Certificate2, X509Chain?, SslPolicyErrors, bool> GetDefaultServerCertificateCustomValidationCallback()
            {
                return NewServerCertificateCustomValidationCallback(_services);
            }
        }

         /// <summary>
         /// The order is server store certificates, then authentication certificates, then
         /// client-to-server certificates, then server SSL validation certificates. A throw in a
         /// later step leaves earlier additions in the list.
         /// </summary>
         private void LoadCertificates(bool isDev, IServiceProvider serviceProvider)
        {
            var useConfiguredCertificates = GetCertificateUsageSettings(serviceProvider);
            ReadCertificatesAndAddToGlobalList(isDev, serviceProvider, useConfiguredCertificates);
            ReadAuthenticationCertificatesAndAddToGlobalList(serviceProvider);
            ReadClientAuthenticationCertificatesAndAddToGlobalList(serviceProvider);
            ReadHttpSslForClientCheckGlobalList(serviceProvider);
        }

        /// <summary>
        /// Does nothing without a web host builder. The setter interface is cast from the loader
        /// singleton, so both resolve to one DynamicCertificateHandler.
        /// </summary>
        private static void ConfigureHost(IHostConfiguration hostConfig)
        {
            var builder = hostConfig.WebHostBuilder;
            if (builder != null)
            {
                builder.ConfigureServices(s =>
                {
                    s.AddSingleton<IDynamicCertificateLoader, DynamicCertificateHandler>();
                    s.AddSingleton<IDynamicCertificateSetter>(b => (IDynamicCertificateSetter)b.GetRequiredService<IDynamicCertificateLoader>());
                });

                // Runs once application services exist. It writes the certificate-auth flags that
                // IHttpsAuthenticationFlags readers see.
                builder.ConfigureKestrel((c, kestrelOptions) =>
                {
                    var provider = kestrelOptions.ApplicationServices;

                    var (enabled, required) = GetCertificateAuthenticationConfig(provider);
                    var httpAuthenticationFlags = provider.GetRequiredService<IHttpsAuthenticationFlagsWrite>();
                    httpAuthenticationFlags.SetCertificationAuthenticationEnabled(enabled);
                    httpAuthenticationFlags.SetCertificationAuthenticationRequired(required);

                    var serviceProvider = kestrelOptions.ApplicationServices;
                    var useCertificates = GetCertificateUsageSettings(provider);

                    // The flag is true for DontUse or DisableHttpsUseHttp, or for NotInDev in
                    // development. Example: NotInDev in development gives true, and NotInDev in
                    // production gives false.
                    kestrelOptions.ConfigureKestrelOptions(
                        null,
                        useCertificates is UseCertificates.DontUse or UseCertificates.DisableHttpsUseHttp ||
                        (c.HostingEnvironment.IsDevelopment() == true && useCertificates == UseCertificates.NotInDev));
                });
            }
        }

        /// <summary>
        /// A single AuthenticationCertificates singleton stands behind three interfaces, so
        /// certificates the constructor adds through ICertificateList are the ones HTTP handlers
        /// read. The flags writer and reader likewise share one instance.
        /// </summary>
        private static void EnableAuthenticationAddAuthCertificate(IServiceRegistration s)
        {
            s.Services.AddSingleton<IClientAuthenticationCertificates, AuthenticationCertificates>();
            s.Services.AddSingleton<IHttpClientToServerAuthenticationCertificates>(b => b.GetRequiredService<IClientAuthenticationCertificates>());
            s.Services.AddSingleton<ICertificateList>(c => c.GetRequiredService<IClientAuthenticationCertificates>());
            s.Services.AddSingleton<IValidateAuthenticationCertificate, ValidateAuthenticationCertificate>();
            s.Services.AddSingleton<IHttpsAuthenticationFlagsWrite, HttpsAuthenticationFlags>();
            s.Services.AddSingleton<IHttpsAuthenticationFlags>(r => r.GetRequiredService<IHttpsAuthenticationFlagsWrite>());

            s.Services.AddAuthorization();

            // Certificate is the default scheme. Validated certificates are cached, up to 1024
            // entries for five minutes each.
            s.Services.AddAuthentication("Certificate")
                .AddCertificate(certificateOptions =>
                {
                    ConfigureCertAuthAndAddCertificate(certificateOptions);
                })
                .AddCertificateCache(options =>
                {
                    options.CacheSize = 1024;
                    options.CacheEntryExpiration = TimeSpan.FromMinutes(5);
                });
            }

        /// <summary>
        /// A failed store lookup adds nothing and logs nothing. Added certificates become trust
        /// anchors in ConfigureCertAuthAndAddCertificate.
        /// </summary>
        private void AddCertificateToGlobalClientAuthList(IServiceProvider serviceProvider, HttpsCertificateAuthenticationConfig certificateAuthConfig)
        {
            var certificate = GetHttpsSslFromStoreForClientCheckGlobalList(certificateAuthConfig.Certificate);
            if (certificate != null)
            {
                var logger = serviceProvider.GetRequiredService<ILogger<CertStore>>();
                var globalList = serviceProvider.GetRequiredService<ICertificateList>();
                globalList.AddCertificate(CertType.Authentication, new CertAndConfig(certificate, certificateAuthConfig));
                var certInfo = "subject = " + certificate.Subject + " thumbprint: " + certificate.Thumbprint;
                logger.LogInformation("Using certificate for client authentication: {certInfo}", certInfo);
            }
        }

        /// <summary>
        /// The loader is disposed when the method returns, but the loaded certificate is returned
        /// to the caller; a failed lookup returns null.
        /// </summary>
        private X509Certificate2? GetHttpsSslFromStoreForClientCheckGlobalList(HttpsAuthCertConfig certConfig)
        {
            using var certLoader = _certLoaderFac.CreateLoaderForStore(certConfig);
            if (certLoader.TryLoadCertificateByConfig(certConfig, out var loadedCert))
            {
                return loadedCert;
            }
            return null;
        }

        /// <summary>
        /// Runs when the certificate authentication options are built. It only configures them when
        /// LocalServiceProvider was set by the constructor, the config is valid, and both the
        /// logger and the list resolve.
        /// </summary>
        private static void ConfigureCertAuthAndAddCertificate(CertificateAuthenticationOptions certificateOptions)
        {
            var logger = LocalServiceProvider?.GetRequiredService<ILogger<FeatureHttps>>();
            var authConfig = LocalServiceProvider?.GetRequiredService<IOptions<HttpsCertificateAuthenticationConfig>>().Value;

            var list = LocalServiceProvider?.GetRequiredService<ICertificateList>();
            if (authConfig != null && logger != null && authConfig.IsValid && list != null)
            {
                ConfigureCertAuthAndAddCertificate(certificateOptions, authConfig, logger, list);
            }
        }

        private static void ConfigureCertAuthAndAddCertificate(
            CertificateAuthenticationOptions certificateOptions, 
            HttpsCertificateAuthenticationConfig config, 
            ILogger<FeatureHttps> logger, 
            ICertificateList list)
        {
            // With CustomRootTrust, only the Authentication certificates added below act as trust
            // roots for client certificate chains.
            certificateOptions.ChainTrustValidationMode = X509ChainTrustMode.CustomRootTrust;

          
            // The list is read when the options are built, so it must already hold the
            // certificates the constructor loaded.
            foreach (CertAndConfig certAndConfig in list.GetCertificates(CertType.Authentication))
            {
                certificateOptions.CustomTrustStore.Add(certAndConfig.Certificate);
            }

            // Validity period, certificate use, allowed types and revocation settings are copied
            // unchanged from the config.
            certificateOptions.ValidateValidityPeriod = config.ValidateValidityPeriod;
            certificateOptions.ValidateCertificateUse = config.ValidateCertificateUse;
            certificateOptions.AllowedCertificateTypes = config.AllowedCertificateTypes;
            certificateOptions.RevocationFlag = config.X509RevocationFlag;
            certificateOptions.RevocationMode = config.X509RevocationMode;

            var jsonConfig = JsonSerializer.Serialize(config);
            logger.LogInformation("Activating certificate auth with following parameters:\r\n{jsonConfig}", jsonConfig);

            // The failure handler returns without changing the result, so failed validation keeps
            // the handler's default outcome.
            certificateOptions.Events = new CertificateAuthenticationEvents
            {
                OnCertificateValidated = context => OnCertificateValidated(context),
                OnAuthenticationFailed = context =>
                {
                    return Task.CompletedTask;
                }
            };
        }

        /// <summary>
        /// NameIdentifier and Name both take the certificate subject, and the identity's
        /// authentication type is the scheme name. The request is marked successful before logging.
        /// </summary>
        private static Task OnCertificateValidated(CertificateValidatedContext context)
        {
            var provider = context.HttpContext.RequestServices;
            var claims = new[]
            {
                new System.Security.Claims.Claim(ClaimTypes.NameIdentifier, context.ClientCertificate.Subject, ClaimValueTypes.String, context.Options.ClaimsIssuer),
                new System.Security.Claims.Claim(ClaimTypes.Name, context.ClientCertificate.Subject, ClaimValueTypes.String, context.Options.ClaimsIssuer)
            };

            context.Principal = new System.Security.Claims.ClaimsPrincipal(new ClaimsIdentity(claims, context.Scheme.Name));
            context.Success();

            var logger = provider.GetRequiredService<ILogger<FeatureHttps>>();

            logger.LogInformation("Authenticated with client certificate {ClientCertificate}", GetCertInfo(context.ClientCertificate));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Produces "subject: " followed by the subject, then " thumbprint: " followed by the
        /// thumbprint, for log messages.
        /// </summary>
        public static string GetCertInfo(X509Certificate2 certificate)
        {
            var info = "subject: " + certificate.Subject + " thumbprint: " + certificate.Thumbprint;
            return info;
        }
    }
}
