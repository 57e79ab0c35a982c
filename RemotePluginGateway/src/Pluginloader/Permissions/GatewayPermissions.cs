using Alvezo.Permission.Shared;

namespace Pluginloader.Permissions;

/// <summary>
/// The permissions the gateway registers with the hub: access to the gateway, the id its
/// controllers' AuthorizePermission attributes and its AccessPermission name.
/// </summary>
public static class GatewayPermissions
{
    public static readonly PermissionDTO Access = new("RemotePluginGateway", Guid.Parse("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e"),
        "Access to the plugin gateway and its API", "RemotePluginGateway/Access");

    public static IEnumerable<PermissionDTO> All { get; } = [Access];
}
