using System;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;
using PermissionDTO = Alvezo.Permission.Shared.PermissionDTO;
using Microsoft.IdentityModel.Tokens;

namespace Alvezo.GHub.Sdk.Clients
{
    /// <summary>
    /// Interface for service client
    /// </summary>
    public interface IServiceClient
    {
        /// <summary>
        /// Connect service to the hub
        /// </summary>
        Task<bool> ConnectServiceAsync(ResourceRegistration serviceRegistration, CancellationToken cancellationToken = default);

        /// <summary>
        /// Disconnect service from the hub
        /// </summary>
        Task<bool> DisconnectServiceAsync(Guid serviceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Ping the hub
        /// </summary>
        /// <param name="serviceId">Service id</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<bool> PingAsync(Guid serviceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update the service name
        /// </summary>
        Task<bool> UpdateServiceNameAsync(Guid serviceId, string serviceName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update the service description
        /// </summary>
        Task<bool> UpdateServiceDescriptionAsync(Guid serviceId, string serviceDescription, CancellationToken cancellationToken = default);

        /// <summary>
        /// Register permissions
        /// </summary>
        Task<bool> RegisterPermissionsAsync(
            System.Collections.Generic.IEnumerable<PermissionDTO> permissions,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get JSON Web Keys from the hub
        /// </summary>
        Task<JsonWebKeySet?> GetJsonWebKeysAsync(CancellationToken cancellationToken = default);

        /// <summary>
        ///  Returns the service id, which is the proxy path.
        /// </summary>
        Task<Guid?> GetProxyPathAsync();
    }
}
