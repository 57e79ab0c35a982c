using System.Collections.Concurrent;
using System.Threading.Channels;

namespace MeldaTro.Metadata;

/// <summary>
/// Passes frames from its writers to its readers in process. Each reader has its own queue and gets
/// every frame its filter accepts; a reader that falls 10,000 frames behind loses the oldest ones.
/// </summary>
public class InMemoryMetadataHub : IMetadataSource, IMetadataSink
{
    private const int ReaderCapacity = 10_000;

    private readonly ConcurrentDictionary<Reader, byte> _readers = new();

    public IMetadataStreamReader CreateReader(IMetadataFilter filter)
    {
        var reader = new Reader(filter);
        _readers.TryAdd(reader, 0);
        return reader;
    }

    public IMetadataStreamWriter CreateWriter() => new Writer(this);

    private void Publish(MetadataFrame frame)
    {
        foreach (var reader in _readers.Keys)
        {
            if (reader.Filter.Matches(frame))
                reader.Queue.Writer.TryWrite(frame);
        }
    }

    private sealed class Reader(IMetadataFilter filter) : IMetadataStreamReader
    {
        public IMetadataFilter Filter { get; } = filter;

        public Channel<MetadataFrame> Queue { get; } = Channel.CreateBounded<MetadataFrame>(
            new BoundedChannelOptions(ReaderCapacity) { FullMode = BoundedChannelFullMode.DropOldest, SingleReader = true });

        public async Task<MetadataFrame?> ReadFrameAsync(CancellationToken cancellationToken = default)
        {
            return await Queue.Reader.ReadAsync(cancellationToken);
        }
    }

    private sealed class Writer(InMemoryMetadataHub hub) : IMetadataStreamWriter
    {
        public ValueTask WriteFrameAsync(MetadataFrame frame, CancellationToken cancellationToken = default)
        {
            hub.Publish(frame);
            return ValueTask.CompletedTask;
        }
    }
}
