using System.Text;
using System.Text.Json;
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Clients;

/// <summary>
/// The calling service's entries in the hub's config store (the hub knows the service by its
/// token). Values travel as bytes; JSON values are their UTF-8 text.
/// </summary>
internal class ConfigStoreClient(
    HubHttpClient httpClient,
    ILogger<ConfigStoreClient> logger) : IConfigStoreClient
{
    private const string BasePath = "api/v1/ConfigStore";
    private readonly HubHttpClient _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    private readonly ILogger<ConfigStoreClient> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

    public async Task<List<ConfigStoreModel<byte[]>>> ReadConfigsAsync(CancellationToken cancellationToken = default)
        => await _httpClient.GetAsync<List<ConfigStoreModel<byte[]>>>(BasePath, cancellationToken) ?? [];

    public async Task<ConfigStoreModel<JsonElement>> ReadConfigAsJsonAsync(string configName, CancellationToken cancellationToken = default)
    {
        var config = await ReadConfigAsBinaryAsync(configName, cancellationToken);
        return new ConfigStoreModel<JsonElement>
        {
            Key = config.Key,
            ConfigName = config.ConfigName,
            Counter = config.Counter,
            Value = JsonDocument.Parse(config.Value).RootElement,
        };
    }

    public async Task<ConfigStoreModel<byte[]>> ReadConfigAsBinaryAsync(string configName, CancellationToken cancellationToken = default)
        => await _httpClient.GetAsync<ConfigStoreModel<byte[]>>(ConfigPath(configName), cancellationToken)
           ?? throw new InvalidOperationException($"Config {configName} not found");

    public Task WriteConfigAsync(string configName, JsonElement configData, CancellationToken cancellationToken = default)
        => WriteConfigAsync(configName, Encoding.UTF8.GetBytes(configData.GetRawText()), cancellationToken);

    public async Task WriteConfigAsync(string configName, byte[] configData, CancellationToken cancellationToken = default)
        => Check(await _httpClient.PostAsync(ConfigPath(configName), configData, cancellationToken), "write", configName);

    public Task UpdateConfigAsync(string configName, JsonElement configData, CancellationToken cancellationToken = default)
        => UpdateConfigAsync(configName, Encoding.UTF8.GetBytes(configData.GetRawText()), cancellationToken);

    public async Task UpdateConfigAsync(string configName, byte[] configData, CancellationToken cancellationToken = default)
        => Check(await _httpClient.PutAsync(ConfigPath(configName), configData, cancellationToken), "update", configName);

    public async Task DeleteConfigAsync(string configName, CancellationToken cancellationToken = default)
        => Check(await _httpClient.DeleteAsync(ConfigPath(configName), cancellationToken), "delete", configName);

    private static string ConfigPath(string configName) => $"{BasePath}/{Uri.EscapeDataString(configName)}";

    private void Check(bool success, string action, string configName)
    {
        if (success)
            return;
        _logger.LogError("Config store {Action} of {ConfigName} failed", action, configName);
        throw new InvalidOperationException($"Config store {action} of {configName} failed");
    }
}
