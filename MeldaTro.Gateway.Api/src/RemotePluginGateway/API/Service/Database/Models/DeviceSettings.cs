/*
 * LiteDB models for a device. DbDeviceSettings groups optional connection settings, essentials and
 * a free-form BsonDocument. DbConnectionSettings holds the scheme, host, main and RTSP ports, and
 * the user name and password. Each class has a parameterless BsonCtor constructor.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbConnectionSettings
{
    public DbConnectionScheme Scheme { get; set; }
    public string? Host { get; set; }
    public int Port { get; set; }
    public int RtspPort { get; set; }
    public string? User { get; set; }
    public string? Password { get; set; }

    [BsonCtor]
    public DbConnectionSettings()
    {
    }
}

public class DbDeviceSettings
{
    public DbConnectionSettings? ConnectionSettings { get; set; }
    public DbEssentials? Essentials { get; set; }
    public BsonDocument? IndividualSettings { get; set; }

    [BsonCtor]
    public DbDeviceSettings()
    {
    }
}
