namespace MeldaTro.Metadata;

public interface IMetadataStreamReader
{
    /// <summary>
    /// Waits for the next frame; null when the stream has ended.
    /// </summary>
    Task<MetadataFrame?> ReadFrameAsync(CancellationToken cancellationToken = default);
}

public interface IMetadataStreamWriter
{
    ValueTask WriteFrameAsync(MetadataFrame frame, CancellationToken cancellationToken = default);
}

public interface IMetadataSource
{
    /// <summary>
    /// A new reader that receives every frame written from now on that the filter accepts.
    /// </summary>
    IMetadataStreamReader CreateReader(IMetadataFilter filter);
}

public interface IMetadataSink
{
    IMetadataStreamWriter CreateWriter();
}

public interface IMetadataFilter
{
    bool Matches(MetadataFrame frame);
}

/// <summary>
/// Accepts every frame.
/// </summary>
public sealed class AllFilter : IMetadataFilter
{
    public static readonly AllFilter Instance = new();

    public bool Matches(MetadataFrame frame) => true;
}

/// <summary>
/// Accepts event frames only.
/// </summary>
public sealed class EventFilter : IMetadataFilter
{
    public static readonly EventFilter Instance = new();

    public bool Matches(MetadataFrame frame) => frame.IsEvent;
}
