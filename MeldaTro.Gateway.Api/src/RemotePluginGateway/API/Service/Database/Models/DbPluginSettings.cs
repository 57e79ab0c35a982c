/*
 * LiteDB document keyed by PluginId; it holds that plugin's optional device settings.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbPluginSettings
{
    [BsonId]
    public Guid PluginId { get; set; }
    public DbDeviceSettings? DeviceSettings { get; set; }

    [BsonCtor]
    public DbPluginSettings()
    {
    }
}
