using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Clients
{
    /// <summary>
    /// Contract for registering, querying, tagging and updating state of hub resources; every
    /// method takes an optional cancellation token.
    /// </summary>
    public interface IResourceClient
    {
        /// <summary>
        /// Registers resources with the GHub.
        /// </summary>
        Task<List<ResourceRegistration>> ConnectResourcesAsync(IEnumerable<ResourceRegistration> data, CancellationToken cancellationToken = default);

        /// <summary>
        /// Disconnects resources from GHub.
        /// </summary>
        Task<bool> DisconnectResourcesAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes resources.
        /// </summary>
        Task<bool> DeleteResourcesAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all resources associated with the specified tags.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesAsync(List<string>? tags = null, bool onlySystemTags = false,
            bool useANDComparing = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets resources extended.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesExtendedAsync(List<string>? systemTags = null, List<string>? userTags = null,
          bool systemTagsUseAND = false, bool userTagsUseAND = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets resources with UI.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesWithUIAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets resources by changed attribute value.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByAttributeAsync(string attributeKey, string attributeValue,
                                                               List<string>? tags = null, bool onlySystemTags = false,
                                                               bool useANDComparing = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all child resources by tags.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetChildResourcesAsync(Guid parentId, List<string>? tags = null,
            bool onlySystemTags = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets specific configuration resource data by the specified uid.
        /// </summary>
        Task<GenericResourceDto?> GetResourceByIdAsync(Guid resourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets resource data along with its children.
        /// </summary>
        Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByIdsAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all resources associated with the specified tags as id-state key-value pairs.
        /// </summary>
        Task<ResourceStateDto?> GetResourceStateAsync(Guid resourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all service tags.
        /// </summary>
        Task<List<string>> GetTagsAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Adds tags to the specified resource.
        /// </summary>
        Task<bool> AddTagsToResourceAsync(Guid resourceId, List<string> tags, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes a tag from the specified resource.
        /// </summary>
        Task<bool> DeleteTagFromResourceAsync(Guid resourceId, string tag, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates resource state.
        /// </summary>
        Task<bool> UpdateResourceStateAsync(Guid resourceId, ResourceStateMessage resourceState, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current transaction identifier.
        /// </summary>
        Task<string?> GetCurrentTransactionIdAsync(string root, CancellationToken cancellationToken = default);
    }
}
