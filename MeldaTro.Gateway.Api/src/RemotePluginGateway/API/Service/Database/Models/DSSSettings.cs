/*
 * LiteDB models for requested streams. DbDSSSettings holds a list of DbDSSStreamArgs, and each of
 * these wraps a DbImageResolution of width and height. The nested list and object are created
 * non-null by default, and each class has a parameterless BsonCtor constructor for
 * deserialization.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbImageResolution
{
    public int Width { get; set; }
    public int Height { get; set; }

    [BsonCtor]
    public DbImageResolution()
    {
    }
}

public class DbDSSStreamArgs
{
    public DbImageResolution Resolution { get; set; } = new();

    [BsonCtor]
    public DbDSSStreamArgs()
    {
    }
}

public class DbDSSSettings
{
    public List<DbDSSStreamArgs> RequestedStreams { get; set; } = [];

    [BsonCtor]
    public DbDSSSettings()
    {
    }
}
