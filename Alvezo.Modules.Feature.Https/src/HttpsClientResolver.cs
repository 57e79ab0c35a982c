using Alvezo.Modules.Feature.Https.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https;

/// <summary>
/// Configuration options for HttpsClientHelper
/// </summary>
internal class HttpsClientHelperOptions
{
    /// <summary>
    /// Set of HttpClient names that have been registered with HTTPS configuration
    /// </summary>
    public HashSet<string> RegisteredClientNames { get; } = new();
}

/// <summary>
/// Custom exception for HTTPS client factory errors
/// </summary>
public class CoreFrameworkHttpsException : Exception
{
    /// <inheritdoc />
    public CoreFrameworkHttpsException(string message) : base(message) { }
    /// <inheritdoc />
    public CoreFrameworkHttpsException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// Factory for creating HttpClient instances that support instance-specific certificate validation
/// </summary>
internal class CoreFrameworkHttpsClientFactory : ICoreFrameworkHttpsClientFactory
{
    /// <summary>
    /// Default client name for the basic HTTPS client
    /// </summary>
    public const string DefaultHttpClientName = "CoreFrameworkDefaultHttpsClient";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<CoreFrameworkHttpsClientFactory> _logger;
    /// <summary>
    /// Seeded from the options at construction. Names added later through RegisterHttpClient or
    /// MarkAsRegistered exist only in this instance. Lookups use the default ordinal,
    /// case-sensitive comparer, so a name must match its registration exactly.
    /// </summary>
    private readonly HashSet<string> _registeredClients = new();

    /// <summary>
    /// Creates a new instance of CoreFrameworkHttpsClientFactory
    /// </summary>
    /// <param name="httpClientFactory">The underlying HttpClient factory</param>
    /// <param name="logger">Logger instance</param>
    /// <param name="options">Helper options containing registered client names</param>
    public CoreFrameworkHttpsClientFactory(IHttpClientFactory httpClientFactory, ILogger<CoreFrameworkHttpsClientFactory> logger, IOptions<HttpsClientHelperOptions> options)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        
        // Each AddCoreFrameworkHttpsClient call adds one Configure action, so this set holds every
        // name registered at startup. Duplicates collapse into one entry.
        foreach (var clientName in options.Value.RegisteredClientNames)
        {
            _registeredClients.Add(clientName);
        }
    }

    /// <inheritdoc />
    public HttpClient CreateCoreFrameworkHttpsClient(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("Client name cannot be null or empty", nameof(name));

        // Runtime validation that the client has been registered
        if (!_registeredClients.Contains(name))
        {
            // Only known names reach IHttpClientFactory. An unknown name would otherwise get a
            // default-configured client without this module's primary handler.
            _logger.LogError("HttpClient '{ClientName}' was not registered with HTTPS configuration. Consider registering it at startup for proper certificate validation.", name);
            throw new CoreFrameworkHttpsException($"{name} HttpClient is not registered. Please register it using HttpsClientServiceCollectionExtensions.AddCoreFrameworkHttpsClient method before creating an instance.");
        }

        // Each call returns a new HttpClient, while the factory pools and rotates the underlying
        // handlers.
        var client = _httpClientFactory.CreateClient(name);
        return client;
    }

    /// <inheritdoc />
    public HttpClient CreateDefaultHttpsClient()
    {
        // Succeeds only if AddDefaultHttpsClient ran at startup; otherwise it throws
        // CoreFrameworkHttpsException.
        return CreateCoreFrameworkHttpsClient(DefaultHttpClientName);
    }

    /// <inheritdoc />
    public void RegisterHttpClient(string name, Action<HttpClient>? configureClient = null)
    {
        // Track the registration
        _registeredClients.Add(name);
        // Adding the name only lets the registration check pass. No handler or client
        // configuration is attached to it here.
        _logger.LogTrace("Registered HttpClient for tracking: {ClientName}", name);
        
        // Note: Actual configuration should be done at startup using Add method
        // This method is maintained for API compatibility but doesn't perform
        // runtime configuration
        if (configureClient is not null)
        {
            _logger.LogWarning("Runtime HttpClient configuration is not supported. Configure HttpClients during service registration.");
        }
    }

    /// <summary>
    /// Marks a client name as registered (for startup registration tracking)
    /// </summary>
    /// <param name="name">The client name to mark as registered</param>
    internal void MarkAsRegistered(string name)
    {
        // Same effect as RegisterHttpClient, without logging.
        _registeredClients.Add(name);
    }
}

/// <summary>
/// Extension methods for registering HTTPS-enabled HttpClients in the service collection
/// </summary>
public static class HttpsClientServiceCollectionExtensions
{
    /// <summary>
    /// Adds a named HttpClient configured for HTTPS communication to the service collection
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="name">The name of the HttpClient</param>
    /// <param name="configureClient">Optional action to configure the HttpClient</param>
    /// <returns>The IHttpClientBuilder for further configuration</returns>
    public static IHttpClientBuilder AddCoreFrameworkHttpsClient(this IServiceCollection services, string name, Action<HttpClient>? configureClient = null)
    {
        // Register the client name in options for runtime validation
        services.Configure<HttpsClientHelperOptions>(options => options.RegisteredClientNames.Add(name));

        // The name is recorded in options above first, so the factory accepts it at runtime.
        return services.AddHttpClient(name, (serviceProvider, client) =>
        {
            configureClient?.Invoke(client);
        })
        .ConfigurePrimaryHttpMessageHandler(serviceProvider =>
        {
            // Runs whenever IHttpClientFactory builds a new primary handler for this name, so this
            // debug message repeats at each handler rotation.
            var handler = FeatureHttps.HttpClientPrimaryMessageHandler(serviceProvider);
            
            // GetService rather than GetRequiredService, so handler creation still works when
            // logging is not registered.
            var logger = serviceProvider.GetService<ILogger<CoreFrameworkHttpsClientFactory>>();
            logger?.LogDebug("Configured HttpClient '{ClientName}' with HTTPS certificate validation callback", name);
            
            return handler;
        });
    }

    /// <summary>
    /// Adds an HttpClient configured for HTTPS communication to the service collection
    /// </summary>
    /// <typeparam name="TClient">The type of the HttpClient</typeparam>
    /// <param name="services">The service collection</param>
    /// <param name="configureClient">Optional action to configure the HttpClient</param>
    /// <returns>The IHttpClientBuilder for further configuration</returns>
    public static IHttpClientBuilder AddHttpsClient<TClient>(this IServiceCollection services, Action<HttpClient>? configureClient = null) where TClient : class
    {
        // This typed client is not added to HttpsClientHelperOptions, so
        // CreateCoreFrameworkHttpsClient rejects it. Resolve TClient from the container instead.
        return services.AddHttpClient<TClient>((serviceProvider, client) =>
        {
            configureClient?.Invoke(client);
        })
        .ConfigurePrimaryHttpMessageHandler(serviceProvider =>
        {
            return FeatureHttps.HttpClientPrimaryMessageHandler(serviceProvider);
        });
    }

    /// <summary>
    /// Adds the default HTTPS client to the service collection
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="configureClient">Optional action to configure the HttpClient</param>
    /// <returns>The service collection for chaining</returns>
    public static IServiceCollection AddDefaultHttpsClient(this IServiceCollection services, Action<HttpClient>? configureClient = null)
    {
        services.AddCoreFrameworkHttpsClient(CoreFrameworkHttpsClientFactory.DefaultHttpClientName, client =>
        {
            // Set before configureClient runs, so the caller's action can override it. 100 seconds
            // matches HttpClient's own default.
            client.Timeout = TimeSpan.FromSeconds(100);
            configureClient?.Invoke(client);
        });
        return services;
    }
}
