using System;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Interface for service configuration storage
    /// </summary>
    public interface IGHubServiceConfigStorage
    {
        /// <summary>
        /// Save configuration
        /// </summary>
        /// <param name="serviceConfig">Service configuration to save</param>
        /// <param name="path">Optional path to file</param>
        Task SaveConfigAsync(GHubServiceRegistrationOptions serviceConfig, string? path = null);

        /// <summary>
        /// Create a new service registration with serviceID
        /// </summary>
        /// <param name="serviceToken">UserToken as ServiceToken to register a new service</param>
        /// <param name="serviceID">If Guid is not Guid.Empty the service will use this ID, otherwise a new Guid will be generated</param>
        GHubServiceRegistrationOptions CreateConfig(Guid serviceID, string gHubUrl, string serviceToken);

        /// <summary>
        /// Create a new service registration with a 4-character code. Which will be stored on the hub with that 4-character code as the ExternalId.
        /// </summary>
        /// <param name="serviceToken">UserToken as ServiceToken to register a new service</param>
        /// <param name="service4cc">The 4-character code used to register on the hub</param>
        GHubServiceRegistrationOptions CreateConfig(string gHubUrl, string serviceToken, string service4cc);

        /// <summary>
        /// Set the serviceID to the provided 4-character code. Null or empty will generate a new unique code.
        /// </summary>
        void SetServiceID(GHubServiceRegistrationOptions serviceConfig, string? service4cc, bool refresh);

        /// <summary>
        /// Retrieve the config either via <paramref name="path"/> and update the current instance of the configuration
        /// </summary>
        Task<GHubServiceRegistrationOptions> GetConfigAsync(string? path = null);
    }
}
