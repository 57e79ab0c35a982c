/*
 * Sets up OpenTelemetry logging, tracing and metrics export over OTLP for the host during module
 * initialization. InitializeModule merges exporter settings from three sources: a cached
 * configuration read of JSON files plus environment variables, an init-supplied array, and the
 * OTEL_EXPORTER_OTLP_* environment variables. It then registers named HttpClients and the three
 * OpenTelemetry pipelines inside RegisterServices. Its later ConfigureServices callback stores the
 * built service provider and the default certificate validation callback in static fields, which
 * each exporter's HttpClientFactory reads when it creates a client. ParseCommandLine separately
 * handles a flag that prints the default exporter config and ends the program.
 */
using Alvezo.Helpers;
using Alvezo.Modules.Feature.Https;
using Alvezo.Modules.Feature.OpenTelemetry.Client.Config;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Environment.Paths;
using Alvezo.Shared.Modules.Extensions;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using OpenTelemetry;
using OpenTelemetry.Exporter;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Resources;
using OpenTelemetry.Trace;

using System.Collections;
using System.Diagnostics;
using System.Net.Http.Json;
using System.Security.Authentication;
using System.Text.Json;

namespace Alvezo.Modules.Feature.OpenTelemetry.Client
{
    public class FeatureOpenTelemetryClient : IMainEntry
    {
        /// <summary>
        /// When true, ConfigureServices writes an informational log through the resolved client
        /// logger once the service provider exists.
        /// </summary>
        static private bool _enableClientDebugging = true;

        /// <summary>
        /// Set from ConfigureServices; until then the exporter HttpClientFactory cannot use
        /// IHttpClientFactory and builds its own client with CreateHandler.
        /// </summary>
        static IServiceProvider? _serviceProvider = null;


        /// <summary>
        /// Cache for GetLocalTemporaryClientConfiguration; filled on the first call and returned
        /// unchanged afterwards.
        /// </summary>
        static private OpenTelemetryClientConfig? _openTelemetryClientConfig = null;

        private readonly ILogger<FeatureOpenTelemetryClient> _logger;
        private readonly IGetDefaultHttpMessageHandler _getDefaultHttpMessageHandler;

        /// <summary>
        /// Copied from IGetDefaultHttpMessageHandler in ConfigureServices; the handler from
        /// CreateHandler delegates every certificate check to it and throws while it is still null.
        /// </summary>
        private static Func<HttpRequestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2, System.Security.Cryptography.X509Certificates.X509Chain, System.Net.Security.SslPolicyErrors, bool>? _serverCertificateValidationCallback = null;

        /// <summary>
        /// Selects which OTLP/HTTP path GetOtlExporterTypeEndpoint appends to an exporter endpoint.
        /// </summary>
        enum OtlpExporterType
        {
            Log,
            Metric,
            Trace
        }

        public FeatureOpenTelemetryClient(ILogger<FeatureOpenTelemetryClient> logger, IGetDefaultHttpMessageHandler getDefaultHttpMessageHandler)
        {
            _logger = logger;
            _getDefaultHttpMessageHandler = getDefaultHttpMessageHandler;
        }

        /// <summary>
        /// Only logs a trace message; all telemetry wiring is done by the static InitializeModule.
        /// </summary>
        public Task MainAsync(CancellationToken token = default)
        {
            _logger.LogTrace("AlvezoOpenTelemetryClient started");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Inspects only the first argument after the program path, because GetCommandLineArgs puts
        /// the executable at index 0. A case-insensitive "--otelconfig" prints the default exporter
        /// config as JSON and returns TerminateNoError; any other argument, no argument, or an
        /// exception (reported on the console) returns Continue.
        /// </summary>
        static public CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
        {
            var args = System.Environment.GetCommandLineArgs();

            if (args.Length <= 1)
                return CommandLineParseResult.Continue;

            try
            {
                switch (args[1].ToLowerInvariant())
                {
                    case "--otelconfig":
                        {
                            var otlpConfigJson = System.Text.Json.JsonSerializer.Serialize(GetDefaultTelemtryExporterConfig());
                            Console.WriteLine($"OpenTelemetry exporter config: {otlpConfigJson}");
                        }
                        return CommandLineParseResult.TerminateNoError;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error parsing open telemetry command line: {ex.Message}");
            }

            return CommandLineParseResult.Continue;
        }

        /// <summary>
        /// Wraps a freshly created default handler in a new HttpClient, which the caller then owns.
        /// </summary>
        static public HttpClient CreateClient(IGetDefaultHttpMessageHandler getDefaultHandler)
        {
            var httpClientName = FeatureOpenTelemetryClientConstants.HttpClientOTELBaseName;

            var client = new HttpClient(getDefaultHandler.GetNewDefaultHandler());

            return client;
        }

        /// <summary>
        /// Returns the raw values, or null when a variable is unset; callers decide how to treat
        /// blanks.
        /// </summary>
        static (string? EnviromentEndpoint, string? EnvironmentProtocol) GetOtlEnvironmentVars()
        {
            var exporterEndpoint = System.Environment.GetEnvironmentVariable("OTEL_EXPORTER_OTLP_ENDPOINT");
            var exporterProtocol = System.Environment.GetEnvironmentVariable("OTEL_EXPORTER_OTLP_PROTOCOL");
            return (exporterEndpoint, exporterProtocol);
        }

        /// <summary>
        /// Starts from an HttpProtobuf exporter on a built-in localhost endpoint, and a non-blank
        /// OTEL_EXPORTER_OTLP_ENDPOINT replaces that endpoint. The protocol variable is trimmed and
        /// compared case-insensitively: "grpc" picks Grpc, "http" or "httpprotobuf" picks
        /// HttpProtobuf, and any other value keeps HttpProtobuf. Example: a protocol value of "
        /// GRPC " yields Grpc.
        /// </summary>
        static public OtlpExporterConfig GetDefaultTelemtryExporterConfig()
        {
            var envVars = GetOtlEnvironmentVars();
            var exporterEndpoint = envVars.EnviromentEndpoint;
            var exporterProtocol = envVars.EnvironmentProtocol;

            OtlpExporterConfig defaultConfig = new OtlpExporterConfig { ExporterName = "DefaultOtlpExporter", Endpoint = "http://localhost:18889", Protocol = OtlpExportProtocol.HttpProtobuf };

            if (!string.IsNullOrWhiteSpace(exporterEndpoint))
                defaultConfig.Endpoint = exporterEndpoint;

            if (!string.IsNullOrWhiteSpace(exporterProtocol))
            {
                switch (exporterProtocol.Trim().ToLowerInvariant())
                {
                    case "grpc":
                        defaultConfig.Protocol = OtlpExportProtocol.Grpc;
                        break;

                    case "http":
                    case "httpprotobuf":
                        defaultConfig.Protocol = OtlpExportProtocol.HttpProtobuf;
                        break;
                }
            }

            return defaultConfig;
        }

        /// <summary>
        /// Reads RegisterMeterAttribute instances declared directly on the type (inherited ones are
        /// not included) and flattens their name arrays into one sequence.
        /// </summary>
        static private IEnumerable<string> GetRegisterMeterNames(Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(RegisterMeterAttribute), false).Cast<RegisterMeterAttribute>();
            return attributes.Select(a => a.MeterNames).SelectMany(n => n);
        }

        /// <summary>
        /// Same as GetRegisterMeterNames but for RegisterTraceAttribute, whose names are also
        /// exposed through its MeterNames property.
        /// </summary>
        static private IEnumerable<string> GetRegisterTraceNames(Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(RegisterTraceAttribute), false).Cast<RegisterTraceAttribute>();
            return attributes.Select(a => a.MeterNames).SelectMany(n => n);
        }

        /// <summary>
        /// An endpoint variable equal to "disabled" (any casing) returns before anything is
        /// registered, so no telemetry is exported. Exporters come from configuration when it lists
        /// any, and otherwise from otlpExporterConfigurationsInit; if neither has entries, the
        /// default config is used. The endpoint variable then fills only entries with a null or
        /// empty Endpoint, so configured endpoints take precedence.
        /// </summary>
        static public void InitializeModule(IModuleInitialization init, string OtlpServiceName, OtlpExporterConfig[] otlpExporterConfigurationsInit)
        {
            var envVars = GetOtlEnvironmentVars();
            var exporterEndpoint = envVars.EnviromentEndpoint;
            var exporterProtocol = envVars.EnvironmentProtocol;

            var logger = init.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<FeatureOpenTelemetryClient>();

            if (exporterEndpoint?.ToLowerInvariant() == "disabled")
            {
                logger.LogWarning("OpenTelemetry client disabled by environment variable: OTEL_EXPORTER_OTLP_ENDPOINT = 'disabled'");
                return;
            }

            var config = GetLocalTemporaryClientConfiguration();

            List<OtlpExporterConfig> otlpExporterConfigurations = new();

            var exporters = config.Exporters?.Any() == true ? config.Exporters.ToArray() : otlpExporterConfigurationsInit.Concat(config.Exporters).ToArray();

            if (!exporters.Any())
            {
                logger?.LogTrace("Using default exporter configuration for OpenTelemetry");
                otlpExporterConfigurations.Add(GetDefaultTelemtryExporterConfig());
            }
            else
                otlpExporterConfigurations = exporters.ToList();

            // Any non-null value counts here, unlike in GetDefaultTelemtryExporterConfig, which
            // ignores blank values.
            if (exporterEndpoint != null)
            {
                logger?.LogTrace("Replace OTL exporter endpoints with environment variable: {exporterEndpoint}", exporterEndpoint);

                foreach (var exporterConfig in otlpExporterConfigurations)
                {
                    if (string.IsNullOrEmpty(exporterConfig.Endpoint))
                    {
                        logger?.LogTrace("Replace OTL exporter endpoints with environment variable: {exporterEndpoint} in entry: {exporterName}", exporterEndpoint, exporterConfig.ExporterName);
                        exporterConfig.Endpoint = exporterEndpoint;
                    }
                }
            }

            // Fixed array captured by the registration lambdas below, so they see the merged list
            // built above.
            var otlpExporterConfigurationsInitOut = otlpExporterConfigurations.ToArray();

            init.RegisterServices(s =>
            {
                var services = s.Services;

                services.RegisterHttpClient(FeatureOpenTelemetryClientConstants.HttpClientOTELBaseName);

                // Each named client gets a new primary handler from IGetDefaultHttpMessageHandler;
                // the exporter HttpClientFactory in ConfigureOtlpExporters requests
                // "OtlpDefaultExporter".
                services.AddHttpClient("OtlpTraceExporter").ConfigurePrimaryHttpMessageHandler(sp => { var h = sp.GetRequiredService<IGetDefaultHttpMessageHandler>(); return h.GetNewDefaultHandler(); });
                services.AddHttpClient("OtlpMetricExporter").ConfigurePrimaryHttpMessageHandler(sp => { var h = sp.GetRequiredService<IGetDefaultHttpMessageHandler>(); return h.GetNewDefaultHandler(); });
                services.AddHttpClient("OtlpLogExporter").ConfigurePrimaryHttpMessageHandler(sp => { var h = sp.GetRequiredService<IGetDefaultHttpMessageHandler>(); return h.GetNewDefaultHandler(); });
                services.AddHttpClient("OtlpDefaultExporter").ConfigurePrimaryHttpMessageHandler(sp => { var h = sp.GetRequiredService<IGetDefaultHttpMessageHandler>(); return h.GetNewDefaultHandler(); });

                // Returns the instance cached by the call above, so both read the same settings.
                var clientConfig = GetLocalTemporaryClientConfiguration();

                services.AddLogging(logging =>
                    {
                        // Scopes and the formatted message are kept on exported log records; a
                        // console exporter is added only when EnableConsoleDebugging is set.
                        logging.AddOpenTelemetry(options =>
                        {
                            options.IncludeScopes = true;
                            options.IncludeFormattedMessage = true;
                            options.SetResourceBuilder(
                                ResourceBuilder.CreateDefault()
                                    .AddService(serviceName: OtlpServiceName));

                            if (clientConfig.EnableConsoleDebugging)
                                options.AddConsoleExporter();

                            // Adds one OTLP log exporter per merged configuration entry.
                            ConfigureOtlpExporters<OpenTelemetryLoggerOptions>(options, OtlpExporterType.Log, otlpExporterConfigurationsInitOut, (b, o) => b.AddOtlpExporter(o));

                        });
                    })
                    .AddOpenTelemetry()
                    .WithTracing(traces =>
                    {
                        // Collects trace source names from RegisterTraceAttribute on every module
                        // returned by EnumerateModules; each one is subscribed with AddSource
                        // below.
                        var traceNames = GetTraceNames(init);

                        var builder = traces.SetResourceBuilder(ResourceBuilder.CreateDefault().AddService(serviceName: OtlpServiceName));

                        if (clientConfig.EnableConsoleDebugging)
                            builder.AddConsoleExporter();

                        if (clientConfig.EnableAspNetCoreInstrumentation)
                            builder.AddAspNetCoreInstrumentation();

                        if (clientConfig.EnableHttpInstrumentation)
                            builder.AddHttpClientInstrumentation();

                        foreach (var traceName in traceNames)
                        {
                            builder.AddSource(traceName);
                        }

                        ConfigureOtlpExporters<TracerProviderBuilder>(builder, OtlpExporterType.Trace, otlpExporterConfigurationsInitOut, (b, o) => b.AddOtlpExporter(o));

                    })
                    .WithMetrics(metrics =>
                    {
                        // Meter names from RegisterMeterAttribute on all enumerated modules are
                        // subscribed in one AddMeter call.
                        var meterNames = GetMeterNames(init);

                        metrics.SetResourceBuilder(ResourceBuilder.CreateDefault().AddService(serviceName: OtlpServiceName));

                        metrics.AddMeter(meterNames.ToArray());

                        ConfigureOtlpExporters<MeterProviderBuilder>(metrics, OtlpExporterType.Metric, otlpExporterConfigurationsInitOut, (b, o) => b.AddOtlpExporter(o));

                    });
            });

            // Runs with the built service provider and stores the certificate callback and the
            // provider in static fields that exporter HttpClientFactory calls depend on.
            init.ConfigureServices(ser => {

                var httpMessageHandler = ser.ApplicationServices.GetRequiredService<IGetDefaultHttpMessageHandler>();

                _serverCertificateValidationCallback = httpMessageHandler.GetDefaultServerCertificateCustomValidationCallback();

                if (_enableClientDebugging)
                {
                    var clientLogger = ser.ApplicationServices.GetRequiredService<ILogger<FeatureOpenTelemetryClient>>();

                    clientLogger.LogInformation("OpenTelemetry client logging enabled");
                }

                // Set last; once this is non-null, exporter clients come from IHttpClientFactory
                // instead of CreateHandler.
                _serviceProvider = ser.ApplicationServices;
            });

        }

        /// <summary>
        /// Builds configuration from the default JSON sources plus environment variables and binds
        /// the OpenTelemetryClientConfig.RootKey section; a missing section yields a new default
        /// instance. The result is cached statically, so later configuration changes are not seen.
        /// </summary>
        static private OpenTelemetryClientConfig GetLocalTemporaryClientConfiguration()
        {
            if (_openTelemetryClientConfig != null)
                return _openTelemetryClientConfig;

            var builder = new ConfigurationBuilder();
            builder.AddDefaultJsonConfigurations();
            builder.AddEnvironmentVariables();
            var configuration = builder.Build();

            _openTelemetryClientConfig = configuration.GetSection(OpenTelemetryClientConfig.RootKey).Get<OpenTelemetryClientConfig>() ?? new OpenTelemetryClientConfig();
            return _openTelemetryClientConfig;
        }

        /// <summary>
        /// Calls addExporter once per configuration entry, giving each an options callback.
        /// Non-gRPC entries get the signal path appended, so an endpoint ending in ":4318" becomes
        /// ":4318/v1/traces" for traces. gRPC endpoints are used as given.
        /// </summary>
        static private void ConfigureOtlpExporters<TBuilder>(TBuilder builder, OtlpExporterType type, IEnumerable<OtlpExporterConfig> configurations, Action<TBuilder, Action<OtlpExporterOptions>> addExporter)
        {
            var endpoint = GetOtlExporterTypeEndpoint(type);

            foreach (var exporter in configurations)
            {
                addExporter(builder, opt =>
                {
                    var exp = exporter.Endpoint;
                    
                    if (exporter.Protocol != OtlpExportProtocol.Grpc)
                        exp += endpoint;
    
                    opt.Protocol = exporter.Protocol;
                    opt.Endpoint = new Uri(exp);

                    // Prefers the "OtlpDefaultExporter" client from IHttpClientFactory once
                    // _serviceProvider is set. A failed lookup is swallowed, breaking into an
                    // attached debugger, and like a missing provider it falls back to a new
                    // HttpClient over CreateHandler.
                    opt.HttpClientFactory = ()=>
                    {
                        if (_serviceProvider != null)
                        {
                            try
                            {
                                var client = _serviceProvider.GetRequiredService<IHttpClientFactory>().CreateClient("OtlpDefaultExporter");
                                if (client != null)
                                    return client;
                            }
                            catch
                            {
                                if (Debugger.IsAttached)
                                    Debugger.Break();
                            }
                        }

                        var handler = CreateHandler();

                        return new HttpClient(handler);
                    };
                });
            }
        }

        /// <summary>
        /// Returns the standard OTLP/HTTP path for the signal; an undefined enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static private string GetOtlExporterTypeEndpoint(OtlpExporterType type)
        {
            switch (type)
            {
                case OtlpExporterType.Log: return "/v1/logs";
                case OtlpExporterType.Metric: return "/v1/metrics";
                case OtlpExporterType.Trace: return "/v1/traces";
            }

            throw new ArgumentOutOfRangeException(nameof(type));
        }

        /// <summary>
        /// Lazily flattens meter names across every module from EnumerateModules.
        /// </summary>
        static IEnumerable<string> GetMeterNames(IModuleInitialization init)
        {
            return init.EnumerateModules().SelectMany(GetRegisterMeterNames);
        }
        static IEnumerable<string> GetTraceNames(IModuleInitialization init)
        {
            return init.EnumerateModules().SelectMany(GetRegisterTraceNames);
        }

        /// <summary>
        /// The handler delegates certificate validation to _serverCertificateValidationCallback at
        /// request time, so it works only after ConfigureServices has stored that callback; an
        /// HTTPS request made before that throws.
        /// </summary>
        static HttpClientHandler CreateHandler()
        {
            HttpClientHandler handler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, System.Security.Cryptography.X509Certificates.X509Certificate2 cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) =>
                    {
                        if (_serverCertificateValidationCallback != null)
                        {
                            return _serverCertificateValidationCallback(sender, cert, chain, sslPolicyErrors);
                        }
                        throw new Exception("ServerCertificateCustomValidationCallback not set");
                    }
                };

            return handler;
        }
    }
}
