using System.Buffers;
using Alvezo.Metadata.MultiFormat.Formats;

namespace Alvezo.Streaming.Media.Metadata;

/// <summary>
/// Serialization formats for metadata payloads.
/// </summary>
public enum MetadataSerializationFormat : byte
{
    /// <summary>
    /// The numeric value is written as the first byte of every metadata packet, so existing values
    /// must not be renumbered.
    /// </summary>
    CodedStream = 0,
    MemoryPack = 1,
    MemoryPackGZip = 2,
}

/// <summary>
/// Defines a contract for writing metadata packets asynchronously.
/// </summary>
public interface IMetadataPacketWriter
{
    /// <summary>
    /// Asynchronously writes a metadata packet.
    /// </summary>
    /// <param name="packet">The metadata packet to write.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask WriteAsync(MetadataPacket packet, CancellationToken cancel);
}

/// <summary>
/// Optimized metadata packet writer using a single buffer for both header and payload.
/// </summary>
public class MetadataPacketWriterSingleBuffer : IMetadataPacketWriter
{
    /// <summary>
    /// Every call reuses the same header array and payload buffer, so WriteAsync must not run
    /// concurrently on one instance.
    /// </summary>
    private readonly IPacketChannelWriter _channelWriter;
    private readonly MetadataSerializationFormat _format;
    private readonly ArrayBufferWriter<byte> _buffer;
    private readonly byte[] _headerBytes;
    
    /// <summary>
    /// Initializes a new instance of the MetadataPacketWriterSingleBuffer class.
    /// </summary>
    /// <param name="channelWriter">The channel writer. Must not be null.</param>
    /// <param name="format">Metadata serialization format to use.</param>
    /// <exception cref="ArgumentNullException">Thrown if channelWriter is null.</exception>
    public MetadataPacketWriterSingleBuffer(IPacketChannelWriter channelWriter, MetadataSerializationFormat format = MetadataSerializationFormat.CodedStream)
    {
        _channelWriter = channelWriter ?? throw new ArgumentNullException(nameof(channelWriter));
        _format = format;
        _buffer = new ArrayBufferWriter<byte>(1024);
        // One byte holds the format code and the rest is passed to WriteHeaderTo, so here that
        // call receives an empty span.
        _headerBytes = new byte[1];
    }

    /// <summary>
    /// Asynchronously writes a metadata packet to the channel.
    /// </summary>
    /// <param name="packet">The metadata packet to write.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    public ValueTask WriteAsync(MetadataPacket packet, CancellationToken cancel)
    {
        if (packet.Data is null)
            throw new ArgumentNullException(nameof(packet.Data), "Packet.Data cannot be null");

        // Clearing drops the previous packet's payload so the buffer holds only this packet's
        // serialized data.
        _buffer.Clear();

        _headerBytes[0] = (byte)_format;
        packet.WriteHeaderTo(_headerBytes.AsSpan(1));

        switch (_format)
        {
            case MetadataSerializationFormat.CodedStream:
                var codedStreamWriter = new CodedStreamWriter(_buffer);
                codedStreamWriter.Write(packet.Data);
                break;

            case MetadataSerializationFormat.MemoryPack:
                DirectMemoryPackWithCompression.Instance.WriteNode(packet.Data, _buffer, CompressionMode.None);
                break;

            case MetadataSerializationFormat.MemoryPackGZip:
                DirectMemoryPackWithCompression.Instance.WriteNode(packet.Data, _buffer, CompressionMode.GZip);
                break;
            // An undefined format writes no payload, so the packet goes out as the header byte
            // alone.
            default: break;
        }


        // Segment1 is a span over the reused buffer, so it is valid only until the next WriteAsync
        // clears it.
        var segments = new SegmentedPacket2
        {
            Segment0 = _headerBytes,
            Segment1 = _buffer.WrittenMemory.Span,
        };

        return _channelWriter.WriteAsync(segments, cancel);
    }
}
