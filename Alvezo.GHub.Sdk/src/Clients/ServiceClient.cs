/*
 * Carries out hub service operations by forwarding each call to the shared HubHttpClient as a
 * POST, PUT or GET on a fixed relative path and passing back its result. Ids and names travel as
 * the request body or as escaped query values. Only ping and key retrieval catch errors, logging
 * them and returning false or null. The proxy path is the id given at construction, with no
 * request made.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using PermissionDTO = Alvezo.Permission.Shared.PermissionDTO;

namespace Alvezo.GHub.Sdk.Clients
{
    /// <summary>
    /// Default implementation of service client interface
    /// </summary>
    internal class ServiceClient : IServiceClient
    {
        #region Fields

        private readonly HubHttpClient _httpClient;
        private readonly ILogger<ServiceClient> _logger;
        /// <summary>
        /// Service id fixed at construction; it may be null and is read only by GetProxyPathAsync.
        /// </summary>
        private readonly Guid? _serviceId;

        #endregion

        #region Constructor

        public ServiceClient(HubHttpClient httpClient,
            Guid? serviceId,
            ILogger<ServiceClient> logger)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serviceId = serviceId;
        }

        #endregion

        #region Public Member Methods

        public async Task<bool> ConnectServiceAsync(ResourceRegistration serviceRegistration,
            CancellationToken cancellationToken = default)
        {
            return await _httpClient.PostAsync("api/1/Resources/ServiceConnect", serviceRegistration, cancellationToken);
        }

        public async Task<bool> DisconnectServiceAsync(Guid serviceId,
            CancellationToken cancellationToken = default)
        {
            // The id is sent as its string form in the request body, in the default hyphenated
            // Guid format.
            return await _httpClient.PostAsync("api/1/Resources/ServiceDisconnect", serviceId.ToString(), cancellationToken);
        }

        public async Task<bool> PingAsync(Guid serviceId,
            CancellationToken cancellationToken = default)
        {
            // Only HttpRequestException is caught, so cancellation or any other error still
            // reaches the caller.
            try
            {
                return await _httpClient.PostAsync("api/1/Resources/Ping", serviceId.ToString(), cancellationToken);
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError(ex, "Hub ping failed");
                return false;
            }
        }

        public async Task<bool> UpdateServiceNameAsync(Guid serviceId, string serviceName,
            CancellationToken cancellationToken = default
            )
        {
            // Uri.EscapeDataString keeps spaces or ampersands from splitting the query, so "My
            // Svc" is sent as My%20Svc.
            return await _httpClient.PutAsync(
                $"api/1/Resources/UpdateServiceName?serviceId={serviceId}&serviceName={Uri.EscapeDataString(serviceName)}",
                cancellationToken);
        }

        public async Task<bool> UpdateServiceDescriptionAsync(Guid serviceId, string serviceDescription,
            CancellationToken cancellationToken = default
            )
        {
            return await _httpClient.PutAsync(
                $"api/1/Resources/UpdateServiceDescription?serviceId={serviceId}&serviceName={Uri.EscapeDataString(serviceDescription)}", cancellationToken);
        }

        public async Task<bool> RegisterPermissionsAsync(
            System.Collections.Generic.IEnumerable<PermissionDTO> permissions,
            CancellationToken cancellationToken = default)
        {
            _logger.LogInformation("RegisterPermissions");
            return await _httpClient.PutAsync("api/v1/Permissions/batch?deleteNotExisting=false", permissions, cancellationToken);
        }

        public async Task<JsonWebKeySet?> GetJsonWebKeysAsync(
            CancellationToken cancellationToken = default)
        {
            const string keyPath = "protocol/openid-connect/certs";

            try
            {
                // The key set is fetched from a relative path and first parsed as a plain
                // JsonDocument.
                var json = await _httpClient.GetAsync<JsonDocument>(keyPath, cancellationToken);
                if (json == null)
                {
                    return null;
                }
                else
                {
                    // The root element is turned back into text because JsonWebKeySet is built
                    // from a JSON string.
                    var jsonString = JsonSerializer.Serialize(json.RootElement);

                    var jwks = new JsonWebKeySet(jsonString);
                    return jwks;
                }
            }
            catch(Exception ex)
            {
                // Any failure, including a key set that cannot be parsed, is logged and returned
                // as null, just like an empty response.
                _logger.LogError(ex, "Failed to get JSON Web Keys");
                return null;
            }
        }

        public Task<Guid?> GetProxyPathAsync()
        {
            // No request is made: the stored id is wrapped in a completed task and stays null if
            // none was given.
            return Task.FromResult(_serviceId);
        }

        #endregion
    }
}
