/*
 * Wraps the hub's api/1/Resources HTTP endpoints behind IResourceClient, turning each method call
 * into one request through the shared HubHttpClient. Collection reads go through
 * GetOrDefaultAsync, each supplying an empty sequence, list or string as its fallback value.
 * Single-item reads use GetAsync, and writes use PostAsync or DeleteAsync and hand back their bool
 * result unchanged. Query methods build their strings with HubHttpClient.BuildQueryString and join
 * separately built pieces with "&" when several optional parts apply. The class keeps no state
 * beyond the injected client and logger, so its calls need no particular order.
 */
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Clients;

internal class ResourceClient(
    HubHttpClient httpClient,
    ILogger<ResourceClient> logger) : IResourceClient
{
    /// <summary>
    /// Both dependencies are null-checked when the primary-constructor parameters are captured, so
    /// a missing dependency fails at construction with ArgumentNullException rather than on the
    /// first request.
    /// </summary>
    private readonly HubHttpClient _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    private readonly ILogger<ResourceClient> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    /// <summary>
    /// Sends the whole sequence in one POST and returns the list of registrations as
    /// PostOrDefaultAsync deserializes it; data is passed on without any check of its own, so null
    /// or empty input goes to PostOrDefaultAsync as given.
    /// </summary>
    public async Task<List<ResourceRegistration>> ConnectResourcesAsync(IEnumerable<ResourceRegistration> data, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.PostOrDefaultAsync<IEnumerable<ResourceRegistration>, List<ResourceRegistration>>(
            "api/1/Resources/ConnectResources", 
            data, 
            cancellationToken: cancellationToken);
        return response;
    }

    /// <summary>
    /// All ids go in one POST payload, and the bool is whatever PostAsync reports for that request.
    /// </summary>
    public async Task<bool> DisconnectResourcesAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.PostAsync("api/1/Resources/DisconnectResources", resourceIds, cancellationToken);
        return response;
    }

    /// <summary>
    /// Same shape as DisconnectResourcesAsync, but through DeleteAsync, so the id list is the
    /// delete call's payload.
    /// </summary>
    public async Task<bool> DeleteResourcesAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default)
    {
        var response = await _httpClient.DeleteAsync("api/1/Resources/DeleteResources", resourceIds, cancellationToken);
        return response;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesAsync(List<string>? tags = null, bool onlySystemTags = false, bool useANDComparing = false, CancellationToken cancellationToken = default)
    {
        // An empty tag list is treated like null, so tags are sent only when at least one is
        // given. The two flags are sent in both branches, formatted by bool.ToString() as "True"
        // or "False".
        if (tags != null && tags.Any())
        {
            var tagsQuery = HubHttpClient.BuildQueryString("tags", tags,
                ("OnlySystemTags", onlySystemTags.ToString()),
                ("UseANDComparing", useANDComparing.ToString()));
            var resource = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
                $"api/1/Resources/GetResources?{tagsQuery}",
                Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
                cancellationToken);
            return resource;
        }
        
        // Without tags the query carries only the two flags, both "False" with the default
        // arguments.
        var query = HubHttpClient.BuildQueryString(
            ("OnlySystemTags", onlySystemTags.ToString()),
            ("UseANDComparing", useANDComparing.ToString())
        );

        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            $"api/1/Resources/GetResources?{query}",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesExtendedAsync(
        List<string>? systemTags = null, 
        List<string>? userTags = null, 
        bool systemTagsUseAND = false, 
        bool userTagsUseAND = false, 
        CancellationToken cancellationToken = default)
    {
        // Each non-empty tag filter contributes its own fragment, and the fragments are joined
        // with "&" at the end, so the order of the Add calls sets the parameter order in the URL.
        var queryParts = new List<string>();
        
        if (systemTags != null && systemTags.Any())
        {
            queryParts.Add(HubHttpClient.BuildQueryString("systemTags", systemTags));
        }
        
        if (userTags != null && userTags.Any())
        {
            queryParts.Add(HubHttpClient.BuildQueryString("userTags", userTags));
        }
        
        // The two AND flags are always appended, so the query string is never empty even when both
        // tag lists are null or empty.
        queryParts.Add(HubHttpClient.BuildQueryString(
            ("SystemTagsUseAND", systemTagsUseAND.ToString()),
            ("UserTagsUseAND", userTagsUseAND.ToString())
        ));

        var queryString = string.Join("&", queryParts);
        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            $"api/1/Resources/GetResourcesExtended?{queryString}",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesWithUIAsync(CancellationToken cancellationToken = default)
    {
        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            "api/1/Resources/GetResourcesWithUI",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByAttributeAsync(
        string attributeKey, string attributeValue, 
        List<string>? tags = null, 
        bool onlySystemTags = false, 
        bool useANDComparing = false, 
        CancellationToken cancellationToken = default)
    {
        // The attribute key and value always lead the query and are sent even when empty; tags
        // follow only when present, then the two flags, all joined with "&".
        var queryParts = new List<string>
        {
            HubHttpClient.BuildQueryString(
                ("attributeKey", attributeKey),
                ("attributeValue", attributeValue)
            )
        };
        
        if (tags != null && tags.Any())
        {
            queryParts.Add(HubHttpClient.BuildQueryString("tags", tags));
        }
        
        queryParts.Add(HubHttpClient.BuildQueryString(
            ("OnlySystemTags", onlySystemTags.ToString()),
            ("UseANDComparing", useANDComparing.ToString())
        ));

        var queryString = string.Join("&", queryParts);
        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            $"api/1/Resources/GetResourcesByAttribute?{queryString}",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetChildResourcesAsync(
        Guid parentId, 
        List<string>? tags = null, 
        bool onlySystemTags = false, 
        CancellationToken cancellationToken = default)
    {
        // Every branch overwrites this initial value. With tags, the list and OnlySystemTags go
        // through one BuildQueryString call; otherwise only the flag is sent. The parent id
        // travels in the path, not the query.
        var queryString = string.Empty;
        
        if (tags != null && tags.Any())
        {
            queryString = HubHttpClient.BuildQueryString("tags", tags, ("OnlySystemTags", onlySystemTags.ToString()));
        }
        else
        {
            queryString = HubHttpClient.BuildQueryString(("OnlySystemTags", onlySystemTags.ToString()));
        }

        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            $"api/1/Resources/GetChildResources/{parentId}?{queryString}",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<GenericResourceDto?> GetResourceByIdAsync(Guid resourceId, CancellationToken cancellationToken = default)
    {
        // Uses GetAsync with no fallback value, so the nullable result is returned exactly as
        // GetAsync yields it.
        var result = await _httpClient.GetAsync<GenericResourceDto>(
            $"api/1/Resources/GetResource/{resourceId}",
            cancellationToken);
        return result;
    }

    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByIdsAsync(List<Guid> resourceIds, CancellationToken cancellationToken = default)
    {
        // Note: Using query string format for multiple values
        var queryString = string.Join("&", resourceIds.Select(id => $"resourceIds={id}"));
        
        // Each id becomes its own resourceIds pair, so two ids give
        // resourceIds={first}&resourceIds={second}. Guids format as hex digits and hyphens with no
        // characters to escape, and an empty list leaves nothing after the '?'.
        var result = await _httpClient.GetOrDefaultAsync<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>>(
            $"api/1/Resources/GetResourcesByIds?{queryString}",
            Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>(),
            cancellationToken);
        return result;
    }

    public async Task<ResourceStateDto> GetResourceStateAsync(Guid resourceId, CancellationToken cancellationToken = default)
    {
        // Fetches the state through GetAsync with no fallback value and returns its result
        // unchanged.
        var result = await _httpClient.GetAsync<ResourceStateDto>(
            $"api/1/Resources/GetResourceState/{resourceId}",
            cancellationToken);
        return result;
    }

    public async Task<List<string>> GetTagsAsync(CancellationToken cancellationToken = default)
    {
        var result = await _httpClient.GetOrDefaultAsync<List<string>>(
            "api/1/Resources/GetTags",
            new List<string>(),
            cancellationToken);
        return result;
    }

    public async Task<bool> AddTagsToResourceAsync(Guid resourceId, List<string> tags, CancellationToken cancellationToken = default)
    {
        // The resource id goes in the query string, while the tag list is the POST payload.
        var result = await _httpClient.PostAsync($"api/1/Resources/AddTagsToResource?resourceId={resourceId}", tags, cancellationToken);
        return result;
    }

    public async Task<bool> DeleteTagFromResourceAsync(Guid resourceId, string tag, CancellationToken cancellationToken = default)
    {
        // Only one tag is removed per call. It is the payload handed to DeleteAsync, with the
        // resource id in the query.
        var result = await _httpClient.DeleteAsync($"api/1/Resources/DeleteTagFromResource?resourceId={resourceId}", tag, cancellationToken);
        return result;
    }

    public async Task<bool> UpdateResourceStateAsync(Guid resourceId, ResourceStateMessage resourceState, CancellationToken cancellationToken = default)
    {
        // The resource id goes in the query string, and the state message is the POST payload.
        var result = await _httpClient.PostAsync($"api/1/Resources/UpdateResourceState?resourceId={resourceId}", resourceState, cancellationToken);
        return result;
    }

    /// <summary>
    /// Gets the current transaction ID for the specified service ID.
    /// Returns an empty string if the service ID is not registered.
    /// </summary>
    /// <param name="root">The service ID to get the transaction ID for.</param>
    /// <returns>The current transaction ID, or an empty string if not registered.</returns>
    public async Task<string> GetCurrentTransactionIdAsync(string root, CancellationToken cancellationToken = default)
    {
        // root is placed directly into the URL path, so it has to form a valid path segment;
        // string.Empty is the fallback handed to GetOrDefaultAsync.
        var result = await _httpClient.GetOrDefaultAsync<string>(
            $"api/1/Resources/RegisterResources/{root}/transactionid",
            string.Empty,
            cancellationToken);
        return result;
    }
}
