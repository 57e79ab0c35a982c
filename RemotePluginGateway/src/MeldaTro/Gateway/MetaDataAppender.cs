/*
 * Joins cached images with object metadata per stream and, for images that get metadata, embeds a
 * GDraw overlay into the H.264 or H.265 payload as SEI user data. Each stream has one
 * SynchronizationBuffer, created on its first PushImage with the current retention time and TTL.
 * PushMetaData first removes streams whose buffer reports IsSale, then hands the metadata to every
 * remaining buffer. PopImage yields what the stream's buffer polls, appending metadata where it
 * was paired. The TTL and retention setters also update every existing buffer, and after Dispose
 * pushes are ignored.
 */
using System.Collections.Concurrent;
using Alvezo.Codecs;
using Google.Protobuf;
using PluginLoader.Enums;

namespace MeldaTro.Gateway;

public record CachedImage(DateTimeOffset Timestamp, PluginLoader.Modules.NewImageCommandParams Image, Guid PluginId);

internal class MetaDataAppender : IDisposable
{
    private static readonly Guid _gDrawUserDataId = Guid.Parse("{09051970-4455-4DEC-8CBF-65B1E12D2CFD}");
    /// <summary>
    /// Identifier bytes passed to TryInsert to tag the inserted SEI user data.
    /// </summary>
    private static readonly byte[] _gDrawUserDataIdBytes = _gDrawUserDataId.ToByteArray();

    private TimeSpan _metadataTtl;
    private TimeSpan _maxImageRetentionTime;
    private GDrawFromMetaData _gDrawFromMeta;
    private readonly ConcurrentDictionary<Guid, StreamEntry> _streams;
    private bool _disposed;

    public MetaDataAppender(TimeSpan imageRetentionTime, TimeSpan metadataTtl)
    {
        _metadataTtl = metadataTtl;
        _maxImageRetentionTime = imageRetentionTime;
        _gDrawFromMeta = new();
        _streams = [];
    }

    public TimeSpan MetadataTtl
    {
        get => _metadataTtl;
        set
        {
            _metadataTtl = value;
            foreach (var item in _streams.Values)
            {
                item.Sync.MetadataTtl = _metadataTtl;
            }
        }
    }

    public TimeSpan MaxImageRetentionTime
    {
        get => _maxImageRetentionTime;
        set
        {
            _maxImageRetentionTime = value;
            foreach (var item in _streams.Values)
            {
                item.Sync.MaxRetentionTime = _maxImageRetentionTime;
            }
        }
    }

    private void AppendMetaData(CachedImage image, IReadOnlyList<Alvezo.Metadata.DataNode> objects)
    {
        // IctCopy images are returned without an overlay.
        if(image.Image.Codec == ImageCodecType.IctCopy)
        { return; }

        var gDrawString = _gDrawFromMeta.GenerateGDrawString(objects);
        byte[] data;
        // Any codec other than H264 is treated as H.265. If TryInsert fails, the original
        // image payload is kept.
        if(!H26xSEI.TryInsert(image.Image.Codec == ImageCodecType.H264 ? H26xCodec.H264 : H26xCodec.H265, image.Image.Image.Memory.Span, gDrawString, out data, _gDrawUserDataIdBytes))
        { return; }
        // The payload is replaced on the same params object the record holds, so the popped
        // CachedImage carries the new bytes.
        image.Image.Image = ByteString.CopyFrom(data.AsSpan());
    }

    public IEnumerable<CachedImage> PopImage(Guid streamId)
    {
        // Iterator method: nothing runs until the result is enumerated, and an unknown stream
        // yields nothing.
        if(!_streams.TryGetValue(streamId, out var entry))
        { yield break; }

        foreach (var (image, meta) in entry.Sync.Poll())
        {
            if(meta is null)
            { 
                yield return image;
            }
            else
            {
                AppendMetaData(image, meta);
                yield return image;
            }
        }
    }

    public void PushImage(Guid streamId, CachedImage image)
    {
        if(_disposed) { return; }
        // ConcurrentDictionary may run the factory more than once under concurrent first pushes,
        // but only one entry is kept.
        var entry = _streams.GetOrAdd(streamId, _ => new(new(_maxImageRetentionTime, _metadataTtl)));
        entry.Sync.PushImage(image);
    }

    public void PushMetaData(Alvezo.Metadata.DataNode.Group metadata)
    {
        if(_disposed) { return; }

        // Stale streams are dropped only here, when metadata arrives.
        foreach (var staleStream in _streams.Where(e => e.Value.Sync.IsSale).Select(e => e.Key))
        {
            _streams.TryRemove(staleStream, out _);
        }

        foreach (var item in _streams.Values)
        {
            item.Sync.PushMetadata(metadata);
        }
    }

    class StreamEntry : IDisposable
    {
        public StreamEntry(SynchronizationBuffer sync)
        {
            Sync = sync;
        }

        public SynchronizationBuffer Sync { get; }

        public void Dispose()
        {
            Sync.Dispose();
        }
    }

    /// <summary>
    /// Disposes every stream's buffer and empties the map once; repeated calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                foreach (var item in _streams.Values)
                {
                    item.Dispose();
                }
                _streams.Clear();
            }
            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
