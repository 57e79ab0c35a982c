using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Clients
{
    /// <summary>
    /// Contract for reading and writing named configuration entries on the hub, as JSON or raw
    /// bytes.
    /// </summary>
    public interface IConfigStoreClient
    {
        /// <summary>
        /// Read all configurations from the ConfigStore.
        /// </summary>
        /// <returns>List of ConfigStoreModel</returns>
        Task<List<ConfigStoreModel<byte[]>>> ReadConfigsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Read a configuration from the ConfigStore.
        /// </summary>
        /// <returns>Configuration model. ConfigData is a JSON string</returns>
        Task<ConfigStoreModel<JsonElement>> ReadConfigAsJsonAsync(string configName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Read a configuration from the ConfigStore.
        /// </summary>
        /// <returns>Configuration model. ConfigData is a byte array</returns>
        Task<ConfigStoreModel<byte[]>> ReadConfigAsBinaryAsync(string configName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Write a configuration to the ConfigStore.
        /// </summary>
        /// <param name="configName">Name of the configuration.</param>
        /// <param name="configData">Configuration data as JSON.</param>
        Task WriteConfigAsync(string configName, JsonElement configData, CancellationToken cancellationToken = default);

        /// <summary>
        /// Write a configuration to the ConfigStore.
        /// </summary>
        /// <param name="configName">Name of the configuration.</param>
        /// <param name="configData">Configuration data as byte[].</param>
        Task WriteConfigAsync(string configName, byte[] configData, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a configuration to the ConfigStore.
        /// </summary>
        Task UpdateConfigAsync(string configName, JsonElement configData, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update a configuration to the ConfigStore.
        /// </summary>
        Task UpdateConfigAsync(string configName, byte[] configData, CancellationToken cancellationToken = default);
     

        /// <summary>
        /// Delete a configuration from the ConfigStore.
        /// </summary>
        Task DeleteConfigAsync(string configName, CancellationToken cancellationToken = default);
    }
}
