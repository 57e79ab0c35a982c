/*
 * Connects a service to a hub over HTTP. The constructor either leaves the instance in standalone
 * mode with every client null, or builds one cookie-authenticated HttpClient that is shared by the
 * resource, config-store, service and system-settings clients. Most public methods forward to one
 * of those clients and return a neutral value when it is null. RunAsync drives the connection: it
 * registers the service, starts a background ping loop, configures signing keys and syncs the
 * local config cache with the hub once per connection, and it unregisters on shutdown. The
 * connection flag is shared under a lock between RunAsync, the ping loop and callers, and the
 * connect and disconnect handlers fire on registration, ping failure and unregistration.
 */
using System.Net;
using System.Text.Json;
using Alvezo.GHub.Sdk.Clients;
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Services;
using Alvezo.Modules.Feature.Authentication;
using Alvezo.Modules.Feature.Https.Helper;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk;

public class HttpHubConnection : IHubConnection
{
    /// <summary>
    /// Static, so every instance in the process shares it, and cookies added for a host are sent to
    /// that host by any instance's client.
    /// </summary>
    private static readonly CookieContainer _cookieContainer = new();
    /// <summary>
    /// Lock object guarding _connectionState, which RunAsync, the ping loop and unregistration
    /// write and any caller thread may read.
    /// </summary>
    private readonly object _connectionStateCS = new();
    /// <summary>
    /// Stays null in standalone mode because the constructor returns before assigning it. The same
    /// holds for the four clients below, and the null checks in the public methods depend on that.
    /// </summary>
    private readonly HttpClient _client = default!;
    private readonly HubHttpClient _hubHttpClient;
    private readonly IResourceClient _resourceClient = default!;
    private readonly IConfigStoreClient _configStoreClient = default!;
    private readonly IServiceClient _serviceClient = default!;
    private readonly ISystemSettingsClient _systemSettingsClient = default!;
    private readonly GHubServiceRegistrationOptions _registrationOptions;
    private readonly GHubServiceConfig _serviceConfig;
    private readonly ILogger<HttpHubConnection> _logger;
    private readonly IConfigCacheService _configCacheService;
    private readonly Microsoft.FeatureManagement.IFeatureManager _featureManager;
    private readonly ISigningKeyProvider _signingKeyProvider;

    /// <summary>
    /// Each On* method replaces the stored handler, so only the last handler registered is kept.
    /// </summary>
    private Func<Task>? _connectedHandler;
    private Func<Task>? _disconnectedHandler;
    private Func<IEnumerable<MessageItem>, Task>? _onMessageReceived;
    /// <summary>
    /// Changed only through SetConnectionState and read only through IsConnected, both under
    /// _connectionStateCS.
    /// </summary>
    private bool _connectionState = false;
    /// <summary>
    /// The background ping loop task and its token source are created, cancelled and cleared only
    /// while _pingLoopLock is held.
    /// </summary>
    private Task? _pingTask;
    private CancellationTokenSource? _pingCancellationTokenSource;
    /// <summary>
    /// A SemaphoreSlim rather than lock because the guarded code awaits the old ping task. A
    /// capacity of 1 serializes starting and stopping.
    /// </summary>
    private readonly SemaphoreSlim _pingLoopLock = new(1, 1);

    public HttpHubConnection(
        GHubServiceRegistrationOptions registrationOptions, 
        GHubServiceConfig serviceConfig, 
        ILogger<HttpHubConnection> logger, 
        IConfigCacheService configCacheService,
        Microsoft.FeatureManagement.IFeatureManager featureManager,
        IFeatureFlagService featureFlagService,
        IEnumerable<ISigningKeyProvider> signingKeyProvider,
        ILoggerFactory loggerFactory)
    {
        _configCacheService = configCacheService ?? throw new ArgumentNullException(nameof(configCacheService));
        _registrationOptions = registrationOptions ?? throw new ArgumentNullException(nameof(registrationOptions));
        _serviceConfig = serviceConfig ?? throw new ArgumentNullException(nameof(serviceConfig));
        _featureManager = featureManager ?? throw new ArgumentNullException(nameof(featureManager));
        // Takes the first registered provider, or null when none is registered.
        // ConfigureJwtAuthentication checks for null before using it.
        _signingKeyProvider = signingKeyProvider.FirstOrDefault()!;
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        // Returning here leaves Available false, Host and ServiceId null and every client
        // unassigned, which the later null checks treat as having no hub.
        if (registrationOptions.NoHub)
        {
            _logger.LogWarning("HttpHubConnection is running in standalone mode (No Geutebrück Hub connections)");
            return;
        }

        Available = true;
        ServiceId = registrationOptions.Id;

        if (Uri.TryCreate(registrationOptions.GHubHost, UriKind.Absolute, out var hostUri)
            && (hostUri.Scheme == Uri.UriSchemeHttp || hostUri.Scheme == Uri.UriSchemeHttps))
            Host = hostUri;
        else
        {
            _logger.LogError("GHubHost is invalid {GHubHost}", registrationOptions.GHubHost);
            throw new ArgumentException("GHubHost is invalid " + registrationOptions.GHubHost);
        }

        _logger.LogInformation("GHubHost is {Host}", hostUri);

        var isSslValidationEnabled = featureFlagService.IsSslValidationEnabled();
        // Certificate validation follows the feature flag service. The shared static cookie
        // container is attached next so the cookies below travel with every request.
        var httpClientHandler = HttpsClientDefaultHandler.Create(_logger, isSslValidationEnabled, [], null);
        httpClientHandler.CookieContainer = _cookieContainer;

        // The infinite timeout disables HttpClient's own request timeout, so a request ends only
        // when it completes or its cancellation token fires.
        _client = new HttpClient(httpClientHandler) { BaseAddress = Host, Timeout = Timeout.InfiniteTimeSpan };
        // The service id and the registration token are sent as cookies scoped to the hub base
        // address, not as request headers.
        _cookieContainer.Add(_client.BaseAddress, new Cookie(Utils.HubConstants.Cookie.ServiceId, registrationOptions.Id.ToString()));
        _cookieContainer.Add(_client.BaseAddress, new Cookie(Utils.HubConstants.Cookie.Authorization, registrationOptions.Token));

        // All four clients wrap the same HubHttpClient, so they share the base address and the
        // cookies. Only ServiceClient also receives the service id.
        _hubHttpClient = new HubHttpClient(_client, _logger);
        _resourceClient = new ResourceClient(_hubHttpClient, loggerFactory.CreateLogger<ResourceClient>());
        _configStoreClient = new ConfigStoreClient(_hubHttpClient, loggerFactory.CreateLogger<ConfigStoreClient>());
        _serviceClient = new ServiceClient(_hubHttpClient, ServiceId, loggerFactory.CreateLogger<ServiceClient>());
        _systemSettingsClient = new SystemSettingsClient(_hubHttpClient, loggerFactory.CreateLogger<SystemSettingsClient>());
    }

    /// <summary>
    /// Only writes the flag under the lock and raises no handler, so callers invoke the connected
    /// or disconnected handler themselves.
    /// </summary>
    private void SetConnectionState(bool state)
    {
        lock (_connectionStateCS)
        {
            _connectionState = state;
        }
    }

    public bool IsConnected()
    {
        lock (_connectionStateCS)
        {
            return _connectionState;
        }
    }

    /// <summary>
    /// Returns this so registrations can be chained. The handler runs after each successful
    /// registration in RegisterToHub, reconnects included.
    /// </summary>
    public IHubConnection OnConnected(Func<Task> connectedHandler)
    {
        _connectedHandler = connectedHandler;
        return this;
    }

    /// <summary>
    /// The handler runs after a successful unregistration, after a ping that fails or throws, and
    /// after an unregistration that throws anything other than a cancellation.
    /// </summary>
    public IHubConnection OnDisconnected(Func<Task> disconnectedHandler)
    {
        _disconnectedHandler = disconnectedHandler;
        return this;
    }

    public IHubConnection OnMessageReceived(Func<IEnumerable<MessageItem>, Task> messageReceivedHandler)
    {
        _onMessageReceived = messageReceivedHandler;

        return this;
    }

    /// <summary>
    /// Like every resource, service and settings method below, this checks the client for null to
    /// detect standalone mode. In that case it logs and returns a neutral value instead of
    /// throwing: null here, and false, an empty sequence or an empty string elsewhere.
    /// </summary>
    public async Task<List<ResourceRegistration>?> ConnectResourcesAsync(IEnumerable<ResourceRegistration> data)
    {
        if (_resourceClient == null)
        {            
            _logger.LogError("ConnectResources failed. Running in Standalone mode");
            return default;
        }

        var result = await _resourceClient.ConnectResourcesAsync(data);

        return result;
    }
    
    /// <inheritdoc />
    public async Task<bool> DisconnectResourcesAsync(List<Guid> resourceIds)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("DisconnectResources failed. Running in Standalone mode");
            return false;
        }

        var result = await _resourceClient.DisconnectResourcesAsync(resourceIds);

        return result;
    }

    /// <inheritdoc />
    public async Task<bool> DeleteResourcesAsync(List<Guid> resourceIds)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("DeleteResources failed. Running in Standalone mode");
            return false;
        }

        var result = await _resourceClient.DeleteResourcesAsync(resourceIds);

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesAsync(List<string>? tags = null, bool onlySystemTags = false, bool useANDComparing = false)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResources failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetResourcesAsync(tags, onlySystemTags, useANDComparing);

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesExtendedAsync(List<string>? systemTags = null, List<string>? userTags = null, bool systemTagsUseAND = false, bool userTagsUseAND = false)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourcesExtended failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetResourcesExtendedAsync(systemTags, userTags, systemTagsUseAND, userTagsUseAND);

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesWithUIAsync()
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourcesWithUI failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetResourcesWithUIAsync();

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByAttributeAsync(string attributeKey, string attributeValue, List<string>? tags = null, bool onlySystemTags = false, bool useANDComparing = false)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourcesByAttribute failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetResourcesByAttributeAsync(attributeKey, attributeValue, tags, onlySystemTags, useANDComparing);

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetChildResourcesAsync(Guid parentId, List<string>? tags = null, bool onlySystemTags = false)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetChildResources failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetChildResourcesAsync(parentId, tags, onlySystemTags);

        return result;
    }

    /// <inheritdoc />
    public async Task<GenericResourceDto?> GetResourceByIdAsync(Guid resourceId)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourceById failed. Running in Standalone mode");
            return default;
        }

        var result = await _resourceClient.GetResourceByIdAsync(resourceId);

        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<KeyValuePair<Guid, GenericResourceDto>>> GetResourcesByIdsAsync(List<Guid> resourceIds)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourcesByIds failed. Running in Standalone mode");
            return Enumerable.Empty<KeyValuePair<Guid, GenericResourceDto>>();
        }

        var result = await _resourceClient.GetResourcesByIdsAsync(resourceIds);

        return result;
    }

    /// <inheritdoc />
    public async Task<ResourceStateDto?> GetResourceStateAsync(Guid resourceId)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetResourceState failed. Running in Standalone mode");
            return default;
        }

        var result = await _resourceClient.GetResourceStateAsync(resourceId);

        return result;
    }

    public async Task<List<string>> GetTagsAsync()
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetTags failed. Running in Standalone mode");
            return [];
        }

        var result = await _resourceClient.GetTagsAsync();

        return result;
    }

    public async Task<bool> AddTagsToResourceAsync(Guid resourceId, List<string> tags)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("AddTagsToResource failed. Running in Standalone mode");
            return false;
        }

        var result = await _resourceClient.AddTagsToResourceAsync(resourceId, tags);

        return result;
    }

    public async Task<bool> DeleteTagFromResourceAsync(Guid resourceId, string tag)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("DeleteTagFromResource failed. Running in Standalone mode");
            return false;
        }

        var result = await _resourceClient.DeleteTagFromResourceAsync(resourceId, tag);

        return result;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateResourceStateAsync(Guid resourceId, ResourceStateMessage resourceState)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("UpdateResourceState failed. Running in Standalone mode");
            return false;
        }

        var result = await _resourceClient.UpdateResourceStateAsync(resourceId, resourceState);

        return result;
    }

    /// <inheritdoc />
    public async Task<string> GetCurrentTransactionIdAsync(string root)
    {
        if (_resourceClient == null)
        {
            _logger.LogError("GetCurrentTransactionId failed. Running in Standalone mode");
            return string.Empty;
        }

        var result = await _resourceClient.GetCurrentTransactionIdAsync(root);

        return result;
    }

    /// <summary>
    /// serviceId is passed through as given and is not compared with this instance's ServiceId.
    /// </summary>
    public async Task<bool> UpdateServiceNameAsync(Guid serviceId, string serviceName)
    {
        if (_serviceClient == null)
        {
            _logger.LogError("UpdateServiceName failed. Running in Standalone mode");
            return false;
        }

        var result = await _serviceClient.UpdateServiceNameAsync(serviceId, serviceName);
        return result;
    }

    public async Task<bool> UpdateServiceDescriptionAsync(Guid serviceId, string serviceDescription)
    {
        if (_serviceClient == null)
        {
            _logger.LogError("UpdateServiceDescription failed. Running in Standalone mode");
            return false;
        }

        var result = await _serviceClient.UpdateServiceDescriptionAsync(serviceId, serviceDescription);
        return result;
    }

    /// <summary>
    /// Also called by RegisterToHub after each successful registration when the service config
    /// declares permissions.
    /// </summary>
    public async Task<bool> RegisterPermissionsAsync(IEnumerable<Permission.Shared.PermissionDTO> permissions)
    {
        if (_serviceClient == null)
        {
            _logger.LogError("RegisterPermissions failed. Running in Standalone mode");
            return false;
        }

        var result = await _serviceClient.RegisterPermissionsAsync(permissions);
        return result;
    }

    /// <summary>
    /// Used by ConfigureJwtAuthentication, which treats the null returned in standalone mode like
    /// an empty key set.
    /// </summary>
    public async Task<Microsoft.IdentityModel.Tokens.JsonWebKeySet?> GetJsonWebKeys()
    {
        if (_serviceClient == null)
        {
            _logger.LogError("GetJsonWebKeys failed. Running in Standalone mode");
            return default;
        }

        var result = await _serviceClient.GetJsonWebKeysAsync();
        return result;
    }

    /// <summary>
    /// Not async. The standalone branch wraps null in a completed task, and otherwise the client's
    /// task is returned directly.
    /// </summary>
    public Task<Guid?> GetProxyPathAsync()
    {
        if (_serviceClient == null)
        {
            _logger.LogError("GetProxyPath failed. Running in Standalone mode");
            return Task.FromResult<Guid?>(default);
        }

        return _serviceClient.GetProxyPathAsync();
    }

    /// <inheritdoc />
    public async Task<SystemSettingDto?> GetSystemSettingAsync(string id, CancellationToken cancellationToken = default)
    {
        if (_systemSettingsClient == null)
        {
            _logger.LogError("GetSystemSetting failed. Running in Standalone mode");
            return default;
        }

        var result = await _systemSettingsClient.GetSystemSettingAsync(id, cancellationToken);
        return result;
    }

    /// <inheritdoc />
    public async Task<List<ConfigStoreModel<byte[]>>> ReadConfigs()
    {
        // Cache-first. The hub is queried only when the local cache is empty and a config-store
        // client exists, so in standalone mode an empty cache gives an empty list.
        var cache = _configCacheService.GetConfigCache();
        if (cache.Count == 0 && _configStoreClient != null)
        {
            _logger.LogWarning("No configs found in local cache. Requesting from hub");
            var configs = await _configStoreClient.ReadConfigsAsync();
            // Fetched entries are stored in the cache service under the keys the hub returns.
            foreach (var config in configs)
                _configCacheService.Set(config.Key, config.Value);
        }

        // The result is built from the cache collection obtained at the start, turning each entry
        // into a byte-array model.
        List<ConfigStoreModel<byte[]>> result = [];
        foreach (var cfg in cache)
            result.Add(new ConfigStoreModel<byte[]> { Key = cfg.Key, Value = cfg.Value });

        return result;
    }

    /// <inheritdoc />
    public async Task<ConfigStoreModel<JsonElement>> ReadConfigAsJson(string configName)
    {
        // The cache key needs the service id, so this throws in standalone mode before the cache
        // is consulted.
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        // The key combines the service id, the service name and the config name. The write, update
        // and delete methods use the same scheme, so they address the same cache entry.
        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        var cfg = _configCacheService.Get<JsonElement>(key);
        // On a cache miss with a hub connection, the hub result is cached under the key the hub
        // returns and handed back. On a miss in standalone mode an empty model is returned.
        if (cfg == null && _configStoreClient != null)
        {
            var config = await _configStoreClient.ReadConfigAsJsonAsync(configName);
            _configCacheService.Set(config.Key, config.Value);
            return config;
        }
        return cfg ?? new ConfigStoreModel<JsonElement>();
    }

    /// <inheritdoc />
    public async Task<ConfigStoreModel<byte[]>> ReadConfigAsBinary(string configName)
    {
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // Same cache-first lookup as ReadConfigAsJson, but the value is typed as raw bytes.
        var cfg = _configCacheService.Get<byte[]>(key);
        if (cfg == null && _configStoreClient != null)
        {
            var config = await _configStoreClient.ReadConfigAsBinaryAsync(configName);
            _configCacheService.Set(config.Key, config.Value);
            return config;
        }
        return cfg ?? new ConfigStoreModel<byte[]>();
    }

    /// <inheritdoc />
    public async Task WriteConfig(string configName, JsonElement configData)
    {
        // Writing requires both a service id and a hub connection, so standalone mode throws here
        // rather than caching locally.
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        if (_configStoreClient == null)
            throw new InvalidOperationException("No Hub connection");

        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // Writing only creates entries. An existing cached entry under the same key makes it
        // throw, and UpdateConfig is the path for changing one.
        if (_configCacheService.Get<JsonElement>(key) != null)
            throw new InvalidOperationException($"Config with key {key} already exists");

        // The cache is written before the hub call. If the hub call fails, the entry stays cached
        // and the exception still reaches the caller, and SyncConfigStore later writes cached
        // entries that the hub lacks.
        _configCacheService.Set(key, configData);

        try
        {
            await _configStoreClient.WriteConfigAsync(configName, configData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to write config to hub");
            _logger.LogWarning("Config {Key} is cached locally", key);
            throw;
        }
    }

    /// <inheritdoc />
    public async Task WriteConfig(string configName, byte[] configData)
    {
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        if (_configStoreClient == null)
            throw new InvalidOperationException("No Hub connection");

        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // Same create-only check as the JSON overload, with the cache queried as bytes.
        if (_configCacheService.Get<byte[]>(key) != null)
            throw new InvalidOperationException($"Config with key {key} already exists");

        // Cached before the hub call, with the same behaviour on a hub failure as the JSON
        // overload.
        _configCacheService.Set(key, configData);

        try
        {
            await _configStoreClient.WriteConfigAsync(configName, configData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to write config to hub");
            _logger.LogWarning("Config {Key} is cached locally", key);
            throw;
        }
    }

    /// <inheritdoc />
    public async Task UpdateConfig(string configName, JsonElement configData)
    {
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        if (_configStoreClient == null)
            throw new InvalidOperationException("No Hub connection");

        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // There is no existence check. The cached value is overwritten first, and a hub failure
        // leaves the new value cached while rethrowing.
        _configCacheService.Set(key, configData);

        try
        {
            await _configStoreClient.UpdateConfigAsync(configName, configData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to update config on hub");
            _logger.LogWarning("Config {Key} is cached locally", key);
            throw;
        }
    }

    /// <inheritdoc />
    public async Task UpdateConfig(string configName, byte[] configData)
    {
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        if (_configStoreClient == null)
            throw new InvalidOperationException("No Hub connection");

        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // Same order as the JSON overload: cache first, then the hub, with the exception rethrown
        // on failure.
        _configCacheService.Set(key, configData);

        try
        {
            await _configStoreClient.UpdateConfigAsync(configName, configData);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to update config on hub");
            _logger.LogWarning("Config {Key} is cached locally", key);
            throw;
        }
    }

    /// <inheritdoc />
    public async Task DeleteConfig(string configName)
    {
        if (!ServiceId.HasValue)
            throw new InvalidOperationException("Service has no service Id");
        if (_configStoreClient == null)
            throw new InvalidOperationException("No Hub connection");

        string key = ConfigStoreKey.Generate(ServiceId.Value, _serviceConfig.Name, configName);
        // The local entry is removed before the hub call, so a hub failure leaves it deleted
        // locally but not on the hub, and the exception is rethrown.
        _configCacheService.Delete(key);

        try
        {
            await _configStoreClient.DeleteConfigAsync(configName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to delete config from hub");
            _logger.LogWarning("Config {Key} is deleted locally", key);
            throw;
        }
    }


    /// <summary>
    /// Makes one registration attempt per call. RunAsync calls it repeatedly while disconnected.
    /// </summary>
    private async Task RegisterToHub(ResourceRegistration serviceRegistration, CancellationToken stoppingToken)
    {
        if (_serviceClient == null)
            return;

        try
        {
            // A false result or any exception waits 10 seconds before returning, which paces
            // RunAsync's retry loop. A cancellation during that wait reaches RunAsync as
            // OperationCanceledException.
            if (await _serviceClient.ConnectServiceAsync(serviceRegistration, stoppingToken))
            {
                // The flag is set before the handler and the permission registration run. If
                // either throws, the service stays marked connected while the error is logged and
                // the 10-second wait applies.
                SetConnectionState(true);

                await (_connectedHandler?.Invoke() ?? Task.CompletedTask);

                // Register service permissions if service has permissions defined
                if (_serviceConfig.Permissions?.Any() == true)
                {
                    // Goes through the public method, so it reuses that method's standalone check,
                    // and its boolean result is not inspected.
                    await RegisterPermissionsAsync(_serviceConfig.Permissions);
                }
            }
            else
                await Task.Delay(10000, stoppingToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Hub registration failed");
            await Task.Delay(10000, stoppingToken);
        }
    }

    private async Task UnregisterFromHub(ResourceRegistration serviceRegistration, CancellationToken stoppingToken)
    {
        if (_serviceClient == null || !ServiceId.HasValue)
            return;

        try
        {
            // Use a timeout to ensure shutdown doesn't hang
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(5));

            // Uses its own 5-second token instead of stoppingToken. RunAsync calls this from its
            // finally block, usually after stoppingToken has already been cancelled.
            if (await _serviceClient.DisconnectServiceAsync(ServiceId.Value, timeoutCts.Token))
            {
                _logger.LogInformation("Service successfully unregistered");
                // Only a successful disconnect both clears the flag and fires the disconnected
                // handler. A false result leaves the flag set.
                SetConnectionState(false);
                await (_disconnectedHandler?.Invoke() ?? Task.CompletedTask);
            }
            else
            {
                _logger.LogWarning("Unregistration failed - service may not be properly disconnected from Hub");
            }
        }
        catch (OperationCanceledException)
        {
            // A timeout clears the flag but does not call the disconnected handler, unlike the
            // general failure path below.
            _logger.LogWarning("Unregistration timeout - service shutdown will continue");
            SetConnectionState(false);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Unregistration failed - service shutdown will continue");
            SetConnectionState(false);
            await (_disconnectedHandler?.Invoke() ?? Task.CompletedTask);
        }
    }

    private async Task PingHub(CancellationToken stoppingToken)
    {
        if (_serviceClient == null || !ServiceId.HasValue)
            return;

        try
        {
            // Uses the ping loop's token, so stopping the loop cancels a ping that is in flight.
            if (await _serviceClient.PingAsync(ServiceId.Value, stoppingToken))
            {
                _logger.LogDebug("Hub ping successful");
            }
            else
            {
                _logger.LogError("Hub ping failed");
                // A failed ping marks the service disconnected, which makes RunAsync register
                // again and restart the ping loop.
                SetConnectionState(false);
                await (_disconnectedHandler?.Invoke() ?? Task.CompletedTask);
            }
        }
        catch (OperationCanceledException)
        {
            _logger.LogDebug("Hub ping canceled");
            // Rethrown so RunPingLoopAsync leaves its loop instead of treating the cancellation as
            // a failed ping.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Hub ping failed");
            SetConnectionState(false);
            await (_disconnectedHandler?.Invoke() ?? Task.CompletedTask);
        }
    }

    private async Task RunPingLoopAsync(ResourceRegistration serviceRegistration, CancellationToken stoppingToken)
    {
        try
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // The wait comes before each ping, so the first ping happens 10 seconds after the
                // loop starts.
                await Task.Delay(10000, stoppingToken);

                // While disconnected, the loop keeps running but skips pings until
                // StartPingLoopAsync or StopPingLoopAsync cancels it.
                if (IsConnected() && !stoppingToken.IsCancellationRequested)
                    await PingHub(stoppingToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation ends the task normally, so awaiting it in StopPingLoopInternalAsync
            // does not throw in the usual case.
            _logger.LogDebug("Ping loop canceled");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ping loop failed");
        }
    }

    /// <summary>
    /// Called by RunAsync after every successful registration.
    /// </summary>
    private async Task StartPingLoopAsync(ResourceRegistration serviceRegistration)
    {
        await _pingLoopLock.WaitAsync();
        try
        {
            // Any previous loop is cancelled and awaited first, so at most one ping loop runs per
            // instance, even across reconnects.
            await StopPingLoopInternalAsync();

            _pingCancellationTokenSource = new CancellationTokenSource();
            // Not awaited. The task runs in the background and is kept only so a later stop can
            // cancel and await it.
            _pingTask = RunPingLoopAsync(serviceRegistration, _pingCancellationTokenSource.Token);
        }
        finally
        {
            _pingLoopLock.Release();
        }
    }

    /// <summary>
    /// Called from RunAsync's finally block before unregistration, so no ping runs while the
    /// service is unregistering.
    /// </summary>
    private async Task StopPingLoopAsync()
    {
        await _pingLoopLock.WaitAsync();
        try
        {
            await StopPingLoopInternalAsync();
        }
        finally
        {
            _pingLoopLock.Release();
        }
    }

    /// <summary>
    /// Must be called only while _pingLoopLock is held, which Start and Stop both do.
    /// </summary>
    private async Task StopPingLoopInternalAsync()
    {
        if (_pingCancellationTokenSource != null)
        {
            // Cancelling first ends the loop's pending delay or ping, so the wait below can
            // finish.
            _pingCancellationTokenSource.Cancel();
        }

        if (_pingTask != null)
        {
            try
            {
                // WaitAsync with a timeout throws TimeoutException if the loop has not finished
                // within 5 seconds. The wait is then abandoned and shutdown continues.
                await _pingTask.WaitAsync(TimeSpan.FromSeconds(5));
            }
            catch (OperationCanceledException)
            {
                // Expected when canceling
            }
            catch (TimeoutException)
            {
                _logger.LogWarning("Ping task did not complete within timeout");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error waiting for ping task to complete");
            }
            finally
            {
                // Cleared whether the wait succeeded, timed out or failed, so the next start never
                // reuses the old task.
                _pingTask = null;
            }
        }

        if (_pingCancellationTokenSource != null)
        {
            // Disposed after the wait rather than before it, which gives the loop the chance to
            // observe the cancellation first.
            _pingCancellationTokenSource.Dispose();
            _pingCancellationTokenSource = null;
        }
    }
    
    public async Task RunAsync(CancellationToken stoppingToken)
    {
        // Standalone mode returns at once without registering.
        if (_client == null || _serviceClient == null)
        {
            _logger.LogError("Run failed. Running in Standalone mode");
            return;
        }

        // Built once and reused for every registration attempt.
        ResourceRegistration serviceRegistration = CreateServiceRegistration();

        try
        {
            // syncConfig is raised on every disconnected pass and cleared after one sync, so the
            // config store syncs once per successful connection or reconnection.
            // isInitialConnection stays true until signing keys have been configured once.
            bool syncConfig = false;
            bool isInitialConnection = true;

            while (!stoppingToken.IsCancellationRequested)
            {
                // On each disconnected pass there is one registration attempt, which itself waits
                // 10 seconds on failure. On success the ping loop is restarted, and the next pass
                // takes the connected branch immediately.
                if (!IsConnected())
                {
                    syncConfig = true;
                    await RegisterToHub(serviceRegistration, stoppingToken);

                    if (IsConnected())
                        await StartPingLoopAsync(serviceRegistration);
                }
                else
                {
                    // Retried every 5 seconds while ConfigureJwtAuthentication returns false, for
                    // example when no keys come back. Once it returns true it is not run again,
                    // even after a reconnect.
                    if (isInitialConnection)
                        isInitialConnection = !await ConfigureJwtAuthentication();

                    // The IsConnected check skips the sync if a ping failure has cleared the flag
                    // in the meantime, and the next registration then raises syncConfig again.
                    if (syncConfig && IsConnected())
                    {
                        syncConfig = false;
                        await SyncConfigStore();
                    }

                    // The connected branch idles 5 seconds per pass. Liveness is checked by the
                    // ping loop, not here.
                    await Task.Delay(5000, stoppingToken);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Only cancellation is caught. Any other exception still runs the finally block and
            // then propagates to the caller.
            _logger.LogInformation("Service canceled");
        }
        finally
        {
            // The ping loop is stopped before unregistration so no ping runs at the same time as
            // it.
            await StopPingLoopAsync();
            // Unregisters only while still marked connected. If a ping failure has cleared the
            // flag, no disconnect request is sent.
            if (IsConnected())
            {
                _logger.LogInformation("Unregister from hub");
                await UnregisterFromHub(serviceRegistration, stoppingToken);
            }
        }
    }

    private ResourceRegistration CreateServiceRegistration()
    {
        // For example, a service config named "A" of type "B" gets Name and LocalId "A" and the
        // tags [predefined service tag, "B"].
        ResourceRegistration registration = new()
        {
            Id = _registrationOptions.Id,
            Name = _serviceConfig.Name,
            LocalId = _serviceConfig.Name,
            DNSNameOrIP = _serviceConfig.ProxyParams?.DnsNameOrIp ?? string.Empty,
            Version = _serviceConfig.Version,
            Tags = [Utils.PredefinedTags.Service.Value, _serviceConfig.Type],
            Attributes = [],
            ProxyParameter = _serviceConfig.ProxyParams
        };

        // Optional attributes are added only when set: the API URI as it is, the UI parameters
        // serialized to JSON when there are any, and the access permission in its string form.
        if (_serviceConfig.APIurl != null)
            registration.Attributes.Add(new KeyValuePair<string, string>("Api-Uri", _serviceConfig.APIurl));

        if (_serviceConfig.UIParams.Count > 0)
            registration.Attributes.Add(new KeyValuePair<string, string>("UIParams", JsonSerializer.Serialize(_serviceConfig.UIParams)));

        if (_serviceConfig.AccessPermission.HasValue)
            registration.Attributes.Add(new KeyValuePair<string, string>("AccessPermission", _serviceConfig.AccessPermission.ToString() ?? string.Empty));

        return registration;
    }

    /// <summary>
    /// Returns true when no retry is wanted, either because the feature is disabled or because the
    /// keys were handed over. It returns false when no keys came back, which RunAsync retries.
    /// </summary>
    private async Task<bool> ConfigureJwtAuthentication()
    {
        // With the DisableHubConnection feature enabled, no keys are fetched, and returning true
        // stops RunAsync from asking again.
        if (await _featureManager.IsEnabledAsync("DisableHubConnection"))
        {
            _logger.LogWarning("Feature 'DisableHubConnection' is enabled: No JSON Web Token added");
            return true;
        }

        var jsonWebKeys = await GetJsonWebKeys();
        // Null, which standalone mode gives, and an empty key set both return false, so RunAsync
        // tries again on its next 5-second pass.
        if (jsonWebKeys == null || jsonWebKeys.Keys.Count == 0)
            return false;

        // Each key is passed to the first provider. With no provider, an error is logged once per
        // key and the method still returns true, so it is not retried.
        foreach (var jsonWebKey in jsonWebKeys.Keys)
        {
            if (_signingKeyProvider == null)
                _logger.LogError("No SigningKeyProvider found: No JSON Web Token added");
            else
                _signingKeyProvider.AddSigningKeyAsync(jsonWebKey);
        }

        return true;
    }

    private async Task SyncConfigStore()
    {
        if (_configStoreClient == null)
            return;

        try
        {
            _logger.LogInformation("Sync config store");
            // Hub entries are indexed by key. A duplicate key makes ToDictionary throw, and the
            // catch below logs it and ends the sync.
            var configStore = (await _configStoreClient.ReadConfigsAsync()).ToDictionary(cfg => cfg.Key);
            foreach (var cfg in _configCacheService.GetConfigCache())
            {
                // Local entries win by counter. For example, a hub counter of 3 and a cached
                // counter of 5 pushes an update, while equal counters or a higher hub counter
                // leave the hub alone. Entries missing on the hub are written.
                if (configStore.TryGetValue(cfg.Key, out var value))
                {
                    if (value.Counter < cfg.Counter)
                        await _configStoreClient.UpdateConfigAsync(cfg.ConfigName, cfg.Value);
                }
                else
                    await _configStoreClient.WriteConfigAsync(cfg.ConfigName, cfg.Value);
            }

            // The hub is read again after the pushes, so the list passed to the cache service's
            // Override includes them.
            var cache = await _configStoreClient.ReadConfigsAsync();
            _configCacheService.Override(cache);
        }
        catch (Exception ex)
        {
            // Any failure is logged and swallowed. Because RunAsync cleared syncConfig beforehand,
            // the sync is not attempted again until the next reconnection.
            _logger.LogError(ex, "Sync config store failed");
        }
    }

    /// <inheritdoc />
    public Task Subscribe(string topic)
    {
        // Does nothing beyond the warning and completes immediately.
        _logger.LogWarning("Subscribe method is deprecated");

        return Task.CompletedTask;
    }

    public async Task RunListener(CancellationToken cancellationToken)
    {
        if (_client == null)
        {
            _logger.LogError("RunListener failed. Running in Standalone mode");
            return;
        }
        
        // Only waits in 1-second steps, connected or not. It ends when the token is cancelled,
        // through the OperationCanceledException from Task.Delay, which is not caught here.
        while (!cancellationToken.IsCancellationRequested)
        {
            if (IsConnected())
                await Task.Delay(1000, cancellationToken);
            else
                await Task.Delay(1000, cancellationToken);
        }
    }

    /// <summary>
    /// Set only when the constructor accepted an absolute http or https URI, and null in standalone
    /// mode.
    /// </summary>
    public Uri? Host { get; }

    /// <summary>
    /// True unless the instance was constructed in standalone mode.
    /// </summary>
    public bool Available { get; }

    /// <summary>
    /// Taken from the registration options outside standalone mode and null inside it. The config
    /// methods throw without it.
    /// </summary>
    public Guid? ServiceId { get; }
}
