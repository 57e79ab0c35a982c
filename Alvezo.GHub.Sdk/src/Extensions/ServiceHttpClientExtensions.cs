using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.GHub.Sdk.Extensions;

/// <summary>
/// Extension methods for configuring HTTP clients for services
/// </summary>
public static class ServiceHttpClientExtensions
{
    /// <summary>
    /// Configures the named HTTP client with base address and timeout settings
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="clientName">The name of the HTTP client configuration</param>
    /// <param name="baseAddress">The base address for the HTTP client</param>
    /// <returns>The service collection for chaining</returns>
    public static IServiceCollection ConfigureServiceHttpClient(this IServiceCollection services, string clientName, string baseAddress)
    {
        // Whitespace-only input is rejected here, before URI parsing. Relative addresses fail the
        // Absolute check below.
        if (string.IsNullOrWhiteSpace(baseAddress))
        {
            throw new ArgumentException("BaseAddress cannot be null or empty", nameof(baseAddress));
        }

        if (!Uri.TryCreate(baseAddress, UriKind.Absolute, out var baseUri))
        {
            throw new ArgumentException($"Invalid BaseAddress: {baseAddress}", nameof(baseAddress));
        }

        // The URI is parsed once at registration, so a bad address fails at startup rather than on
        // the first request. The timeout is 5 minutes.
        services.AddHttpClient(clientName, client =>
        {
            client.BaseAddress = baseUri;
            client.Timeout = TimeSpan.FromMinutes(5);
        });

        return services;
    }

    /// <summary>
    /// Configures the named HTTP client with base address and timeout settings
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="baseAddress">The base address for the HTTP client</param>    
    /// <returns>The service collection for chaining</returns>
    public static IServiceCollection ConfigureServiceHttpClient(this IServiceCollection services, Uri baseAddress)
    {
        if (baseAddress is null)
        {
            throw new ArgumentNullException(nameof(baseAddress));
        }

        // This overload and the Action overload both register under the fixed name
        // "ServiceHttpClient", so using both configures the same client.
        services.AddHttpClient("ServiceHttpClient", client =>
        {
            client.BaseAddress = baseAddress;
            client.Timeout = TimeSpan.FromMinutes(5);
        });

        return services;
    }

    /// <summary>
    /// Configures the named HTTP client with custom configuration action
    /// </summary>
    /// <param name="services">The service collection</param>
    /// <param name="configureClient">Action to configure the HTTP client</param>
    /// <returns>The service collection for chaining</returns>
    public static IServiceCollection ConfigureServiceHttpClient(this IServiceCollection services, Action<HttpClient> configureClient)
    {
        if (configureClient is null)
        {
            throw new ArgumentNullException(nameof(configureClient));
        }

        // The caller's action supplies all settings; no default base address or timeout is applied
        // here.
        services.AddHttpClient("ServiceHttpClient", configureClient);
        return services;
    }
}
