namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// A service or resource as it is sent to the hub by ServiceConnect and ConnectResources.
/// </summary>
public class ResourceRegistration : IResourceBase
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string LocalId { get; set; } = string.Empty;
    public Guid? ParentResourceId { get; set; }
    public string DNSNameOrIP { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public List<string> Tags { get; set; } = [];
    public List<KeyValuePair<string, string>> Attributes { get; set; } = [];
    public ProxyParameter? ProxyParameter { get; set; }
}
