/*
 * Turns received metadata packets into DataNode values and passes each one to a subclass through
 * HandleFrameAsync. MetadataPacket holds the node plus a header whose size is zero. ReadHeaderFrom
 * therefore hands the whole buffer on as payload, and WriteHeaderTo writes nothing. The three
 * abstract readers differ only in how they pick the decoder: MetadataPacketReader always uses
 * CodedStream, MetadataPacketReaderWithFormat reads the format from the first byte of each packet,
 * and MetadataPacketReaderConfigurable fixes it in its constructor. When decoding reports failure,
 * the packet is dropped and HandleFrameAsync is not called.
 */
using System.Buffers;
using Alvezo.Metadata;
using Alvezo.Metadata.MultiFormat.Formats;
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming.Media.Metadata;

public struct MetadataPacket
{
    public const int HeaderSize = 0;
    
    public DataNode Data { get; set; }
    
    public void WriteHeaderTo(Span<byte> buffer)
    {

    }

    /// <summary>
    /// With HeaderSize at zero the payload is the entire input: a 40-byte packet gives a 40-byte
    /// payload.
    /// </summary>
    public void ReadHeaderFrom(ReadOnlySpan<byte> buffer, out ReadOnlySpan<byte> payload)
    {
        payload = buffer;
    }
}

/// <summary>
/// Decodes every packet as CodedStream with one reader kept for the handler's lifetime. There is no
/// try/catch here, so an exception from the decoder or from HandleFrameAsync reaches the caller of
/// HandleAsync.
/// </summary>
public abstract class MetadataPacketReader : IPacketHandler
{
    private readonly CodedStreamReader _reader = new();
    
    protected abstract ValueTask HandleFrameAsync(MetadataPacket packet, CancellationToken cancel);

    public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
        var frame = new MetadataPacket();
        frame.ReadHeaderFrom(packet.AsSpan(), out var payload);

        // A failed read drops the packet silently, with nothing logged.
        if (!_reader.TryRead(payload, out var meta, out var remaining))
        {
            return ValueTask.CompletedTask;
        }

        frame.Data = meta;
        
        return HandleFrameAsync(frame, cancel);
    }
}

/// <summary>
/// Expects a one-byte format tag before the payload, which is the layout
/// MetadataPacketWriterWithFormat produces. Byte 0 is the format's numeric value and the rest is
/// the serialized node.
/// </summary>
public abstract class MetadataPacketReaderWithFormat : IPacketHandler
{
    private readonly ILogger<MetadataPacketReaderWithFormat>? _logger;
    
    protected abstract ValueTask HandleFrameAsync(MetadataPacket packet, CancellationToken cancel);
    
    private readonly CodedStreamReader _codedStreamReader = new();
    private readonly DirectMemoryPackWithCompression _memoryPackDeserializer = DirectMemoryPackWithCompression.Instance;
    
    protected MetadataPacketReaderWithFormat(ILogger<MetadataPacketReaderWithFormat>? logger = null)
    {
        _logger = logger;
    }
    
    public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
        // Exceptions thrown before HandleAsync returns are logged and the packet is dropped,
        // including ones raised synchronously by HandleFrameAsync. A fault that surfaces later
        // through the returned ValueTask is not caught here.
        try
        {
            var buffer = packet.AsSpan();
            
            // An empty packet has no tag to read, so it is rejected before buffer[0] would be
            // indexed.
            if (buffer.Length < 1)
            {
                _logger?.LogError("Packet too small: expected at least 1 byte for format, got {ActualSize}", buffer.Length);
                return ValueTask.CompletedTask;
            }

            // First byte is the format indicator
            MetadataSerializationFormat format = (MetadataSerializationFormat)buffer[0];
            // The payload starts right after the tag and ReadHeaderFrom is not called. This
            // matches the writer's layout only while HeaderSize is zero.
            Span<byte> payload = buffer.Slice(1);

            DataNode? meta = null;
            bool success = false;
            ReadOnlySpan<byte> remaining = ReadOnlySpan<byte>.Empty;

            switch (format)
            {
                case MetadataSerializationFormat.CodedStream:
                    success = _codedStreamReader.TryRead(payload, out meta, out remaining);
                    break;
                    
                // Both MemoryPack tags go through the same TryReadNode call with no compression
                // mode, whereas the writer passes GZip for MemoryPackGZip.
                case MetadataSerializationFormat.MemoryPack:
                case MetadataSerializationFormat.MemoryPackGZip:
                    success = _memoryPackDeserializer.TryReadNode(payload, out meta);
                    break;
                    
                // A tag byte with no matching enum case ends here and the packet is dropped.
                default:
                    _logger?.LogError("Unknown serialization format: {Format}", format);
                    return ValueTask.CompletedTask;
            }

            // A read that reports success but yields null is also treated as failure, so
            // HandleFrameAsync never receives a null Data.
            if (!success || meta is null)
            {
                _logger?.LogError("Failed to deserialize packet with format {Format}", format);
                return ValueTask.CompletedTask;
            }

            var frame = new MetadataPacket { Data = meta };
            return HandleFrameAsync(frame, cancel);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error processing metadata packet");
            return ValueTask.CompletedTask;
        }
    }
}

/// <summary>
/// Decodes every packet with one format chosen at construction. Packets carry no tag, so sender and
/// receiver must be configured with the same format.
/// </summary>
public abstract class MetadataPacketReaderConfigurable : IPacketHandler
{
    private readonly MetadataSerializationFormat _format;
    private readonly CodedStreamReader? _codedStreamReader;
    private readonly DirectMemoryPackWithCompression? _memoryPackDeserializer;
    private readonly ILogger<MetadataPacketReaderConfigurable>? _logger;
    
    protected abstract ValueTask HandleFrameAsync(MetadataPacket packet, CancellationToken cancel);
    
    /// <summary>
    /// Creates only the decoder the chosen format needs and leaves the other field null. An
    /// unsupported format throws here, so HandleAsync can rely on the matching field being set.
    /// </summary>
    protected MetadataPacketReaderConfigurable(
        MetadataSerializationFormat format = MetadataSerializationFormat.CodedStream,
        ILogger<MetadataPacketReaderConfigurable>? logger = null)
    {
        _format = format;
        _logger = logger;
        
        // Initialize the appropriate deserializer based on format
        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                _codedStreamReader = new CodedStreamReader();
                break;
            case MetadataSerializationFormat.MemoryPack:
            case MetadataSerializationFormat.MemoryPackGZip:
                _memoryPackDeserializer = DirectMemoryPackWithCompression.Instance;
                break;
            default:
                throw new ArgumentException($"Unsupported format: {format}", nameof(format));
        }
    }
    
    public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
        try
        {
            var frame = new MetadataPacket();
            frame.ReadHeaderFrom(packet.AsSpan(), out var payload);

            DataNode? meta = null;
            bool success = false;

            // No default branch is needed because _format is readonly and was checked in the
            // constructor. That same check is why the null-forgiving operators below hold.
            switch (_format)
            {
                case MetadataSerializationFormat.CodedStream:
                    success = _codedStreamReader!.TryRead(payload, out meta, out _);
                    break;
                    
                case MetadataSerializationFormat.MemoryPack:
                case MetadataSerializationFormat.MemoryPackGZip:
                    success = _memoryPackDeserializer!.TryReadNode(payload, out meta);
                    break;
            }

            if (!success || meta is null)
            {
                _logger?.LogError("Failed to deserialize packet with format {Format}", _format);
                return ValueTask.CompletedTask;
            }

            frame.Data = meta;
            return HandleFrameAsync(frame, cancel);
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error processing metadata packet");
            return ValueTask.CompletedTask;
        }
    }
}

/// <summary>
/// Example implementation showing how to use MetadataPacketReaderWithFormat
/// </summary>
public class MyMetadataPacketReader : MetadataPacketReaderWithFormat
{
    private readonly ILogger<MyMetadataPacketReader> _logger;
    
    public MyMetadataPacketReader(ILogger<MyMetadataPacketReader> logger) : base(logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Logs the runtime type name of each decoded node. Data is not null here because the base
    /// class drops null results.
    /// </summary>
    protected override ValueTask HandleFrameAsync(MetadataPacket packet, CancellationToken cancel)
    {
        // Handle the deserialized metadata packet
        _logger.LogInformation("Received metadata packet with data type: {DataType}", 
            packet.Data?.GetType().Name ?? "null");
        
        return ValueTask.CompletedTask;
    }
}
