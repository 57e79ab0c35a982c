namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// One entry of the hub's config store; Counter grows with every change so the newer side wins a sync.
/// </summary>
public class ConfigStoreModel<T>
{
    public string Key { get; set; } = string.Empty;
    public string ConfigName { get; set; } = string.Empty;
    public T Value { get; set; } = default!;
    public long Counter { get; set; }
}

/// <summary>
/// Config store keys: "{serviceId}/{serviceName}/{configName}".
/// </summary>
public static class ConfigStoreKey
{
    public static string Generate(Guid serviceId, string serviceName, string configName) => $"{serviceId}/{serviceName}/{configName}";

    public static string ExtractConfigName(string key)
    {
        var parts = key.Split('/', 3);
        return parts.Length == 3 ? parts[2] : key;
    }
}
