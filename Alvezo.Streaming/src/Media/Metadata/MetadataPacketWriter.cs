/*
 * Serializes a MetadataPacket's DataNode and sends it to an IPacketChannelWriter as two segments,
 * a header and a body. MetadataPacketWriter sends only header and body, so its format has to be
 * agreed on separately: CodedStream matches MetadataPacketReader, and
 * MetadataPacketReaderConfigurable must be set to the same format. MetadataPacketWriterWithFormat
 * puts a format byte first, matching MetadataPacketReaderWithFormat. Each writer picks its
 * serializer once in the constructor and clears and reuses its buffers on every call, so calls on
 * one instance must not overlap.
 */
using System.Buffers;
using Alvezo.Metadata.MultiFormat.Formats;
using Alvezo.Streaming.Util;

namespace Alvezo.Streaming.Media.Metadata;

public class MetadataPacketWriter : IMetadataPacketWriter
{
    /// <summary>
    /// The CodedStreamWriter receives this buffer at construction, while the MemoryPack serializer
    /// receives it on each call.
    /// </summary>
    private readonly ArrayBufferWriter<byte> _buffer;
    private readonly CodedStreamWriter _codedStreamWriter;
    private readonly DirectMemoryPackWithCompression _memoryPackSerializer;
    private readonly IPacketChannelWriter _channelWriter;
    private readonly MetadataSerializationFormat _format;

    // Defaults to CodedStream
    public MetadataPacketWriter(IPacketChannelWriter channelWriter) : this(channelWriter, MetadataSerializationFormat.CodedStream)
    {
    }

    // Constructor with format parameter
    public MetadataPacketWriter(IPacketChannelWriter channelWriter, MetadataSerializationFormat format)
    {
        _channelWriter = channelWriter ?? throw new ArgumentNullException(nameof(channelWriter));
        _format = format;
        // Starts at 1024 bytes; ArrayBufferWriter grows as larger nodes are written.
        _buffer = new ArrayBufferWriter<byte>(1024);
        
        // Initialize the appropriate serializer based on format
        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                _codedStreamWriter = new CodedStreamWriter(_buffer);
                break;
            case MetadataSerializationFormat.MemoryPack:
            case MetadataSerializationFormat.MemoryPackGZip:
                _memoryPackSerializer = DirectMemoryPackWithCompression.Instance;
                break;
            default:
                throw new ArgumentException($"Unsupported format: {format}", nameof(format));
        }
    }

    public ValueTask WriteAsync(MetadataPacket packet, CancellationToken cancel)
    {
        // A null node has nothing to serialize, so the call throws rather than sending an empty
        // body.
        if(packet.Data is null)
        {
            throw new ArgumentNullException(nameof(packet.Data), "Packet.Data cannot be null");
        }
        
        _buffer.Clear();
        
        // There is no default case because the constructor already rejected other formats.
        // MemoryPackGZip differs from MemoryPack only in the GZip mode passed to the same call.
        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                _codedStreamWriter.Write(packet.Data);
                break;
            case MetadataSerializationFormat.MemoryPack:
                _memoryPackSerializer.WriteNode(packet.Data, _buffer);
                break;
            case MetadataSerializationFormat.MemoryPackGZip:
                _memoryPackSerializer.WriteNode(packet.Data, _buffer, CompressionMode.GZip);
                break;
        }
        
        // HeaderSize is zero, so this is an empty stack span and the header segment carries no
        // bytes. Stack memory ends when WriteAsync returns, so the segments are valid only during
        // the channel writer call.
        Span<byte> headerBuffer = stackalloc byte[MetadataPacket.HeaderSize];
        packet.WriteHeaderTo(headerBuffer);

        // Exactly the bytes serialized above; this memory belongs to _buffer, which the next
        // WriteAsync clears.
        var wrote = _buffer.WrittenMemory;
        
        var segmentedPacket = new SegmentedPacket2()
        {
            Segment0 = headerBuffer[..MetadataPacket.HeaderSize],
            Segment1 = wrote.Span,
        };
        
        return _channelWriter.WriteAsync(segmentedPacket, cancel);
    }
}

/// <summary>
/// Alternative MetadataPacketWriter that includes format in the packet header
/// </summary>
public class MetadataPacketWriterWithFormat : IMetadataPacketWriter
{
    private readonly ArrayBufferWriter<byte> _headerBuffer;
    private readonly ArrayBufferWriter<byte> _dataBuffer;
    private readonly CodedStreamWriter _codedStreamWriter;
    private readonly DirectMemoryPackWithCompression _memoryPackSerializer;
    private readonly IPacketChannelWriter _channelWriter;
    private readonly MetadataSerializationFormat _format;

    public MetadataPacketWriterWithFormat(IPacketChannelWriter channelWriter, 
        MetadataSerializationFormat format = MetadataSerializationFormat.CodedStream)
    {
        _channelWriter = channelWriter ?? throw new ArgumentNullException(nameof(channelWriter));
        _format = format;
        // Sized for the format byte plus HeaderSize, which is 1 byte while HeaderSize is zero.
        _headerBuffer = new ArrayBufferWriter<byte>(MetadataPacket.HeaderSize + 1);
        _dataBuffer = new ArrayBufferWriter<byte>(1024);
        
        // Initialize the appropriate serializer based on format
        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                _codedStreamWriter = new CodedStreamWriter(_dataBuffer);
                break;
            case MetadataSerializationFormat.MemoryPack:
            case MetadataSerializationFormat.MemoryPackGZip:
                _memoryPackSerializer = DirectMemoryPackWithCompression.Instance;
                break;
            default:
                throw new ArgumentException($"Unsupported format: {format}", nameof(format));
        }
    }

    public ValueTask WriteAsync(MetadataPacket packet, CancellationToken cancel)
    {
        if(packet.Data is null)
        {
            throw new ArgumentNullException(nameof(packet.Data), "Packet.Data cannot be null");
        }
        
        // Clear both buffers
        _headerBuffer.Clear();
        _dataBuffer.Clear();
        
        // First, write the format indicator to header buffer
        _headerBuffer.Write(stackalloc byte[] { (byte)_format });
        // GetSpan still returns a usable span for a size hint of zero. WriteHeaderTo writes
        // nothing and Advance(0) moves nothing, so the header segment stays one byte long.
        var headerSpan = _headerBuffer.GetSpan(MetadataPacket.HeaderSize);
        packet.WriteHeaderTo(headerSpan);
        _headerBuffer.Advance(MetadataPacket.HeaderSize);
        
        // Then serialize data
        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                _codedStreamWriter.Write(packet.Data);
                break;
            case MetadataSerializationFormat.MemoryPack:
                _memoryPackSerializer.WriteNode(packet.Data, _dataBuffer);
                break;
            case MetadataSerializationFormat.MemoryPackGZip:
                _memoryPackSerializer.WriteNode(packet.Data, _dataBuffer, CompressionMode.GZip);
                break;
        }
        
        // Example: CodedStream output of 20 bytes reaches the channel as a 1-byte segment holding
        // the format value plus a 20-byte segment, both pointing into this writer's buffers.
        var segmentedPacket = new SegmentedPacket2()
        {
            Segment0 = _headerBuffer.WrittenMemory.Span,
            Segment1 = _dataBuffer.WrittenMemory.Span,
        };
        
        return _channelWriter.WriteAsync(segmentedPacket, cancel);
    }
}
