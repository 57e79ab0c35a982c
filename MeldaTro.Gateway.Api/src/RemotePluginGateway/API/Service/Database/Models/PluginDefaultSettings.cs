/*
 * Pairs optional device settings with an optional list of module settings; both are null until
 * assigned.
 */
namespace RemotePluginGateway.API.Service.Database.Models;

public class PluginDefaultSettings
{
    public DbDeviceSettings? DeviceSettings { get; set; }
    public List<DbModuleSettings>? ChannelSettings { get; set; }
}
