/*
 * LiteDB document of per-module settings keyed by ModuleId. It records the owning plugin, module
 * type and head id, two metadata-appender timings, optional streaming settings, and a free-form
 * BsonDocument for type-specific values.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbModuleSettings
{
    public const int DefaultMDAppenderMaxDelay = 80;
    public const int DefaultMDAppenderTTL = 2000;
    
    [BsonId]
    public Guid ModuleId { get; set; }
    
    public Guid PluginId { get; set; }
    public DbModuleType ModuleType { get; set; }
    
    public int HeadId { get; set; }

    /// <summary>
    /// The initializers take the constants, so a newly constructed instance starts at 80 and 2000.
    /// </summary>
    public int MDAppenderMaxDelay { get; set; } = DefaultMDAppenderMaxDelay;

    public int MDAppenderTTL { get; set; } = DefaultMDAppenderTTL;
    
    public DbStreamingSettings? StreamingSettings { get; set; }
    public BsonDocument? IndividualSettings { get; set; }

    [BsonCtor]
    public DbModuleSettings()
    {
    }
}
