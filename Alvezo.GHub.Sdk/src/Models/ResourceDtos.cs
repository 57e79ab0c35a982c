using Alvezo.GHub.Sdk.Utils;

namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// A resource as the hub returns it.
/// </summary>
public class GenericResourceDto : IResourceBase
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string LocalId { get; set; } = string.Empty;
    public Guid? ParentResourceId { get; set; }
    public List<string> Tags { get; set; } = [];
    public List<KeyValuePair<string, string>> Attributes { get; set; } = [];
}

/// <summary>
/// A resource's health state as the hub returns it.
/// </summary>
public class ResourceStateDto
{
    public ResourceHealthState State { get; set; } = ResourceHealthState.rhsUnknown;
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// A system setting of the hub (e.g. AlvezoHubExternalAddress).
/// </summary>
public class SystemSettingDto
{
    public string Id { get; set; } = string.Empty;
    public string? Value { get; set; }
}
