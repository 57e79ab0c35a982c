using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;
using PermissionDTO = Alvezo.Permission.Shared.PermissionDTO;
using Microsoft.IdentityModel.Tokens;
namespace Alvezo.GHub.Sdk
{
    /// <summary>
    /// Interface for the Hub receiver client
    /// </summary>
    public interface IHubConnection
    {
        // Public Member Methods

        /// <summary>
        /// Gets the hub host that this receiver is associated with.
        /// </summary>
        Uri Host { get; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IHubConnection"/> is available.
        /// </summary>
        bool Available { get; }

        /// <summary>
        /// Gets the service identifier for this receiver.
        /// </summary>
        Guid? ServiceId { get; }

        /// <summary>
        /// Runs the receiver service asynchronously.
        /// </summary>
        Task RunAsync(CancellationToken stoppingToken);

        /// <summary>
        /// Runs the listener service that processes incoming messages.
        /// </summary>
        Task RunListener(CancellationToken cancellationToken);

        /// <summary>
        /// Returns a boolean value indicating whether the connection is connected.
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Registers an action to perform when the connection is connected.
        /// </summary>
        IHubConnection OnConnected(Func<Task> connectedHandler);

        /// <summary>
        /// Registers an action to perform when the connection is disconnected.
        /// </summary>
        IHubConnection OnDisconnected(Func<Task> disconnectedHandler);

        /// <summary>
        /// Registers an action to perform when a message is received.
        /// </summary>
        IHubConnection OnMessageReceived(Func<IEnumerable<MessageItem>, Task> messageReceivedHandler);

        /// <summary>
        /// Registers resources with the GHub.
        /// </summary>
        Task<List<ResourceRegistration>> ConnectResourcesAsync(IEnumerable<ResourceRegistration> data);

        /// <summary>
        /// Disconnects resources from GHub.
        /// </summary>
        Task<bool> DisconnectResourcesAsync(List<Guid> resourceIds);

        /// <summary>
        /// Deletes resources from GHub.
        /// </summary>
        Task<bool> DeleteResourcesAsync(List<Guid> resourceIds);

        /// <summary>
        /// Gets all resources associated with the specified tags.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetResourcesAsync(List<string>? tags = null, bool onlySystemTags = false, bool useANDComparing = false);

        /// <summary>
        /// Gets resources extended.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetResourcesExtendedAsync(List<string>? systemTags = null, List<string>? userTags = null, bool systemTagsUseAND = false, bool userTagsUseAND = false);

        /// <summary>
        /// Gets resources with UI.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetResourcesWithUIAsync();

        /// <summary>
        /// Gets resources by changed attribute value.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByAttributeAsync(string attributeKey, string attributeValue, List<string>? tags = null, bool onlySystemTags = false, bool useANDComparing = false);

        /// <summary>
        /// Gets all child resources by tags.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetChildResourcesAsync(Guid parentId, List<string>? tags = null, bool onlySystemTags = false);

        /// <summary>
        /// Gets specific configuration resource data by the specified uid.
        /// </summary>
        Task<GenericResourceDto?> GetResourceByIdAsync(Guid resourceId);

        /// <summary>
        /// Gets resource data along with its children.
        /// </summary>
        Task<IEnumerable<System.Collections.Generic.KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByIdsAsync(List<Guid> resourceIds);

        /// <summary>
        /// Gets all resources associated with the specified tags as id-state key-value pairs.
        /// </summary>
        Task<ResourceStateDto?> GetResourceStateAsync(Guid resourceId);

        /// <summary>
        /// Gets all service tags.
        /// </summary>
        Task<List<string>> GetTagsAsync();

        /// <summary>
        /// Adds tags to the specified resource.
        /// </summary>
        Task<bool> AddTagsToResourceAsync(Guid resourceId, List<string> tags);

        /// <summary>
        /// Deletes a tag from the specified resource.
        /// </summary>
        Task<bool> DeleteTagFromResourceAsync(Guid resourceId, string tag);

        /// <summary>
        /// Updates resource state.
        /// </summary>
        Task<bool> UpdateResourceStateAsync(Guid resourceId, ResourceStateMessage resourceState);

        /// <summary>
        /// Updates service name.
        /// </summary>
        Task<bool> UpdateServiceNameAsync(Guid serviceId, string serviceName);

        /// <summary>
        /// Updates service description.
        /// </summary>
        Task<bool> UpdateServiceDescriptionAsync(Guid serviceId, string serviceDescription);

        /// <summary>
        /// Gets the current transaction identifier.
        /// </summary>
        Task<string?> GetCurrentTransactionIdAsync(string root);

        /// <summary>
        /// Subscribes to the specified topic.
        /// </summary>
        Task Subscribe(string topic);

        /// <summary>
        /// Register service permissions.
        /// </summary>
        Task<bool> RegisterPermissionsAsync(IEnumerable<PermissionDTO> permissions);
        /// <summary>
        /// Returns the JSON Web Key Set for the service.
        /// </summary>
        Task<JsonWebKeySet?> GetJsonWebKeys();

        /// <summary>
        /// Read all configurations from the ConfigStore.
        /// </summary>
        Task<List<ConfigStoreModel<byte[]>>> ReadConfigs();

        /// <summary>
        /// Read a configuration from the ConfigStore as JSON.
        /// </summary>
        Task<ConfigStoreModel<System.Text.Json.JsonElement>> ReadConfigAsJson(string key);

        /// <summary>
        /// Read a configuration from the ConfigStore as binary.
        /// </summary>
        Task<ConfigStoreModel<byte[]>> ReadConfigAsBinary(string key);

        /// <summary>
        /// Write a configuration to the ConfigStore as JSON.
        /// </summary>
        Task WriteConfig(string configName, System.Text.Json.JsonElement configData);

        /// <summary>
        /// Write a configuration to the ConfigStore as binary.
        /// </summary>
        Task WriteConfig(string configName, byte[] configData);

        /// <summary>
        /// Update a configuration to the ConfigStore as binary.
        /// </summary>
        Task UpdateConfig(string configName, byte[] configData);

        /// <summary>
        /// Update a configuration to the ConfigStore as JSON.
        /// </summary>
        Task UpdateConfig(string configName, System.Text.Json.JsonElement configData);

        /// <summary>
        /// Delete a configuration from the ConfigStore.
        /// </summary>
        Task DeleteConfig(string configName);

        /// <summary>
        /// Returns the service id, which is the proxy path.
        /// </summary>
        Task<Guid?> GetProxyPathAsync();

        /// <summary>
        /// Gets a system setting by its ID.
        /// </summary>
        Task<SystemSettingDto?> GetSystemSettingAsync(string id, CancellationToken cancellationToken = default);

    }
}
