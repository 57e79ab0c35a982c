#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using Alvezo.GHub.Sdk.Models;
using Alvezo.Permission.Shared;

namespace Alvezo.GHub.Sdk;

/// <summary>
/// Represents the configuration for a GHub service, including its type, name, FourCC, version, UI parameters, proxy parameters, API URL, permissions, and access permission.
/// </summary>
/// <param name="Type">The type of the GHub service.</param>
/// <param name="Name">The name of the GHub service.</param>
/// <param name="FourCC">The FourCC identifier for the GHub service.</param>
/// <param name="Version">The version of the GHub service.</param>
/// <param name="UIParams">A list of UI parameters for the GHub service.</param>
/// <param name="ProxyParams">Optional proxy parameters for the GHub service.</param>
/// <param name="APIurl">Optional API URL for the GHub service.</param>
/// <param name="Permissions">Optional list of permissions for the GHub service.</param>
/// <param name="AccessPermission">Optional access permission for the GHub service.</param>
public record GHubServiceConfig (
    string Type,
    string Name,
    string FourCC,
    string Version,
    List<UIParameter> UIParams,
    ProxyParameter? ProxyParams = null,
    string? APIurl = null,
    IReadOnlyList<PermissionDTO>? Permissions = null,
    Guid? AccessPermission = null
);
