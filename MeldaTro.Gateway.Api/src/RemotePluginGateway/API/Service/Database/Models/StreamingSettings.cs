/*
 * LiteDB models for streaming. DbStreamingSettings holds the video profiles, behaviour enums for
 * streaming and merging, and DSS settings. Each DbVideoProfile describes a tag, encoding, GOP
 * size, bitrate mode and value, and protocol format.
 */
using LiteDB;

namespace RemotePluginGateway.API.Service.Database.Models;

public class DbVideoProfile
{
    public DbStreamTag Tag { get; set; }
    public DbVideoEncoding Encoding { get; set; }
    public int GopSize { get; set; }
    public bool ConstantBitrate { get; set; }
    public int Bitrate { get; set; }
    public DbProtocolFormat ProtocolFormat { get; set; }

    [BsonCtor]
    public DbVideoProfile()
    {
    }
}

public class DbStreamingSettings
{
    /// <summary>
    /// The list and DssSettings start non-null, so callers can add to them without null checks. The
    /// enum properties start at their zero value.
    /// </summary>
    public List<DbVideoProfile> VideoProfiles { get; set; } = [];
    public DbStreamingBehaviour StreamingBehaviour { get; set; }
    public DbMergeBehaviour MergeBehaviour { get; set; }
    public DbDSSSettings DssSettings { get; set; } = new();

    [BsonCtor]
    public DbStreamingSettings()
    {
    }
}
