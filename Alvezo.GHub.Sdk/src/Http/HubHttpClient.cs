using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Http;

/// <summary>
/// JSON transport to the hub: paths are relative to the HttpClient's base address. The bool calls
/// answer the response's success flag, GetAsync throws on failure, the *OrDefault calls log and
/// return their fallback instead.
/// </summary>
public class HubHttpClient
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _httpClient;
    private readonly ILogger _logger;

    public HubHttpClient(HttpClient httpClient, ILogger logger)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public Task<bool> PostAsync<T>(string path, T body, CancellationToken cancellationToken = default)
        => SendAsync(HttpMethod.Post, path, JsonContent.Create(body, options: JsonOptions), cancellationToken);

    public Task<bool> PutAsync(string path, CancellationToken cancellationToken = default)
        => SendAsync(HttpMethod.Put, path, null, cancellationToken);

    public Task<bool> PutAsync<T>(string path, T body, CancellationToken cancellationToken = default)
        => SendAsync(HttpMethod.Put, path, JsonContent.Create(body, options: JsonOptions), cancellationToken);

    public Task<bool> DeleteAsync(string path, CancellationToken cancellationToken = default)
        => SendAsync(HttpMethod.Delete, path, null, cancellationToken);

    public Task<bool> DeleteAsync<T>(string path, T body, CancellationToken cancellationToken = default)
        => SendAsync(HttpMethod.Delete, path, JsonContent.Create(body, options: JsonOptions), cancellationToken);

    public async Task<T?> GetAsync<T>(string path, CancellationToken cancellationToken = default)
    {
        using var response = await _httpClient.GetAsync(path, cancellationToken);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancellationToken);
    }

    public async Task<T> GetOrDefaultAsync<T>(string path, T defaultValue, CancellationToken cancellationToken = default)
    {
        try
        {
            return await GetAsync<T>(path, cancellationToken) ?? defaultValue;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "GET {Path} failed", path);
            return defaultValue;
        }
    }

    public async Task<TResponse> PostOrDefaultAsync<TRequest, TResponse>(string path, TRequest body, TResponse defaultValue = default!, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await _httpClient.PostAsync(path, JsonContent.Create(body, options: JsonOptions), cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<TResponse>(JsonOptions, cancellationToken) ?? defaultValue;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "POST {Path} failed", path);
            return defaultValue;
        }
    }

    /// <summary>
    /// "name=v1&amp;name=v2" followed by the given pairs, all values escaped.
    /// </summary>
    public static string BuildQueryString(string name, IEnumerable<string> values, params (string Key, string Value)[] parameters)
        => string.Join("&", values.Select(v => $"{name}={Uri.EscapeDataString(v)}").Concat(parameters.Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value)}")));

    public static string BuildQueryString(params (string Key, string Value)[] parameters)
        => string.Join("&", parameters.Select(p => $"{p.Key}={Uri.EscapeDataString(p.Value)}"));

    private async Task<bool> SendAsync(HttpMethod method, string path, HttpContent? content, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, path) { Content = content };
        using var response = await _httpClient.SendAsync(request, cancellationToken);
        if (!response.IsSuccessStatusCode)
            _logger.LogWarning("{Method} {Path} answered {Status}", method, path, (int)response.StatusCode);
        return response.IsSuccessStatusCode;
    }
}
