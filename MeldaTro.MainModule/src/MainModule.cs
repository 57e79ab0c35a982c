/*
 * Connects the plugin host to a remote server over gRPC and keeps that connection running. The
 * constructor gathers registration data from the plugin loader and reads the reconnect interval
 * and the hub flag. MainAsync then builds a channel whose TLS check and client certificate come
 * from the certificate list. It creates a PluginCommandHandler whose outgoing delegates call back
 * through the client, and hands both to GRPCClient, which receives server commands and passes them
 * to the handler. InitializeModule registers the options binding that the constructor's IOptions
 * argument reads.
 */
using Alvezo.Modules.Feature.Https.Enumerations;
using Alvezo.Modules.Feature.Https.Ports;
using MeldaTro.Api.Constants;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using MeldaTro.Grpc.Client;
using MeldaTro.MainModule.PluginCommands;
using PluginLoader;

using Alvezo.Shared.Modules.Interfaces;

namespace MeldaTro.MainModule
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Security;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;

    using global::Grpc.Net.Client;

    using Alvezo.GHub.Sdk.Handlers;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    public class MainModule : IMainEntry
    {
        private readonly IPluginLoader _pluginLoader;
        private readonly ILogger _logger;

        private readonly ILoggerFactory _loggerFactory;
        private readonly ICertificateList _certificateList;
        /// <summary>
        /// Assigned only in MainAsync, so it is unset until that method runs.
        /// </summary>
        private PluginCommandHandler _handler;
        private readonly RegisterParameters _clientInfo;
        /// <summary>
        /// Null until MainAsync assigns it; the handler's send and push delegates dereference it
        /// only when they are invoked.
        /// </summary>
        private GRPCClient? _client;
        private readonly ServiceTokenAuthenticationHandler? _serviceTokenAuthHandler;
        /// <summary>
        /// True only when a FeatureManagement section exists and its DisableHubConnection value is
        /// false; see ReadDisableHubConnectionFlag.
        /// </summary>
        private readonly bool _hubConnectionEnabled;
        /// <summary>
        /// Five-second default, replaced by the configured ClientReconnectInterval when bound
        /// options are present, and passed to MaintainConnectionAsync.
        /// </summary>
        private TimeSpan _clientResetTimeout = TimeSpan.FromSeconds(5);

        public MainModule(IPluginLoader loader, ILoggerFactory loggerFactory,
            ICertificateList certificateList,
            IOptions<ConfigurableTimeConstantsConfig> timeConstants, ServiceTokenAuthenticationHandler? serviceTokenAuthHandler, IConfiguration configuration)
        {
            _loggerFactory = loggerFactory;
            _pluginLoader = loader;
            _logger = loggerFactory.CreateLogger("MeldaTro.PluginLoader");
            _certificateList = certificateList;
            _serviceTokenAuthHandler = serviceTokenAuthHandler;
            _hubConnectionEnabled = !ReadDisableHubConnectionFlag(configuration);
            if (timeConstants.Value != null)
            {
                _clientResetTimeout = timeConstants.Value.ClientReconnectInterval;
                _logger.LogDebug("ClientReconnectInterval from appsettings: {0}", _clientResetTimeout);
            }
            else
            {
                _logger.LogDebug("ClientReconnectInterval default: {0}", _clientResetTimeout);
            }

            // Built once and handed to the client as its registration data; a loader assembly
            // without a version number reports version 0.0.
            _clientInfo = new RegisterParameters()
            {
                ClientId = _pluginLoader.GetClientId(),
                Name = _pluginLoader.GetName(),
                PluginTypes = _pluginLoader.GetRemotePluginInfo().Wrap(),
                ClientVersion = loader.GetType().Assembly.GetName().Version ?? new System.Version(),
            };
        }

        public static void InitializeModule(IModuleInitialization init)
		{
			// Binds ConfigurableTimeConstantsConfig to the configuration section named by RootKey,
			// which is what the constructor later receives through IOptions.
			init.RegisterServices((IServiceRegistration r) => r.Services.AddOptions<ConfigurableTimeConstantsConfig>()
				.BindConfiguration(ConfigurableTimeConstantsConfig.RootKey));
		}
        public async Task MainAsync(CancellationToken token = new())
        {
            var serverUrl = _pluginLoader.GetServerUrl();
            // Returning before the channel is built means a token that is already cancelled
            // creates no handler, client or connection.
            if (token.IsCancellationRequested)
            {
                return;
            }
         
            var grpcChannel = CreateGrpcChannel();
            // The lambdas read _client when a plugin sends or pushes, not when they are created,
            // so they see the client assigned on the next statement; sent commands use the fixed
            // GrpcMessageTimeout.
            _handler = new PluginCommandHandler(_pluginLoader, _loggerFactory, cmd =>
            {
                return _client!.SendCommandAsync(cmd, TimeConstants.GrpcMessageTimeout);
            }, cmd => _client!.PushImageAsync(cmd));           

            _client = new GRPCClient(_clientInfo, grpcChannel, _handler.HandlePluginCommandAsync,
                _loggerFactory.CreateLogger("Grpc"));

            // Awaited so that MainAsync lasts as long as the client keeps the connection, using
            // the reset interval and the server URL read above.
            await _client.MaintainConnectionAsync(token, _clientResetTimeout, serverUrl);
        }

        private GrpcChannel CreateGrpcChannel()
        {
            // Client-auth certificates are offered to the server, while the Ssl list, when it is
            // not empty, replaces the platform's server validation with pinning.
            var certList = _certificateList.GetCertificates(CertType.AuthClientSendToServer);
            var certListSsl = _certificateList.GetCertificates(CertType.Ssl);

            var socketsHandler = new SocketsHttpHandler
            {
                SslOptions = new SslClientAuthenticationOptions()
                {
                    RemoteCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                    {
                        // Example: with one pinned certificate, the server passes only if a chain
                        // builds for that certificate and the presented certificate's hash equals
                        // its hash; otherwise the handshake is rejected.
                        if (certListSsl.Any())
                        {
                            // The tool's root is not in the platform's trust store: an unknown root is allowed, the hash below pins.
                            chain?.ChainPolicy.VerificationFlags |= X509VerificationFlags.AllowUnknownCertificateAuthority;
                            if (chain != null && !certListSsl.Any(c => chain.Build(c.Certificate)))
                            {
                                return false;
                            }

                            if (cert != null && !certListSsl.Any(c => cert.GetCertHash().SequenceEqual(c.Certificate.GetCertHash())))
                            {
                                return false;
                            }

                            return true;
                        }

                        // With no pinned certificates, only a certificate the platform accepts
                        // without any policy error is allowed.
                        return sslPolicyErrors == SslPolicyErrors.None;
                    },
                }
            };

            if (certList.Any())
            {
                // Only the first client certificate is presented, even if the list holds several.
                socketsHandler.SslOptions.ClientCertificates = new X509CertificateCollection()
                {
                    certList.First().Certificate,
                };
            }

            var serverUrl = _pluginLoader.GetServerUrl();

            HttpMessageHandler finalHandler;
            // Requires that a ServiceTokenAuthenticationHandler was injected whenever the hub flag
            // is on, because it is dereferenced here without a null check.
            if (_hubConnectionEnabled)
            {
                // Hub connection: route through token-auth handler for service-to-service authentication
                _serviceTokenAuthHandler!.InnerHandler = socketsHandler;
                finalHandler = _serviceTokenAuthHandler;
                _logger.LogInformation("Hub connection enabled - using token authentication for gRPC connection");
            }
            else
            {
                // Direct connection: use handler directly (no authentication needed)
                finalHandler = socketsHandler;
                _logger.LogInformation("Hub connection disabled - using direct handler for gRPC connection");
            }

			// MaxReconnectBackoff caps the channel's own wait between reconnect attempts at ten
			// seconds, separate from the module's reset interval.
			return GrpcChannel.ForAddress(
				serverUrl,
				new GrpcChannelOptions
				{
					HttpHandler = finalHandler,
					LoggerFactory = _loggerFactory,
					MaxReconnectBackoff = TimeSpan.FromSeconds(10)
				});
        }

        static bool ServerCertificateCustomValidation(HttpRequestMessage requestMessage, X509Certificate2 certificate,
            X509Chain chain, SslPolicyErrors sslErrors)
        {
            return sslErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns true, meaning the hub connection is disabled, when the FeatureManagement section
        /// is missing or lacks DisableHubConnection, so only an explicit false enables the hub.
        /// </summary>
        private static bool ReadDisableHubConnectionFlag(IConfiguration configuration)
        {
            var featureManagement = configuration.GetSection("FeatureManagement");
            if (!featureManagement.Exists())
            {
                return true;
            }

            return featureManagement.GetValue("DisableHubConnection", true);
        }
    }
}
