namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// A user interface the service offers, read from the "UIParameter" section of appsettings.json.
/// </summary>
public record UIParameter(UITypes Type, string Name, string Description, ushort Port, string Uri, bool UseHttps, string RemoteEntryUri, string ImageSource);

/// <summary>
/// Where the hub reaches the service, read from the "ProxyParameter" section of appsettings.json.
/// </summary>
public record ProxyParameter(string DnsNameOrIp = "", int Port = 0, bool UseHttps = true);
