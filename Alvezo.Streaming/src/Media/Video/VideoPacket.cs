/*
 * Packs a video frame as a 12-byte big-endian header followed by the frame bytes. Bytes 0–7 hold
 * DateTime.ToBinary of the timestamp's clock time, 8–9 its UTC offset in minutes, and 10–11 the
 * frame type. From reads this layout, while WriteHeaderTo and WriteTo produce it.
 */
using System.Buffers.Binary;
using Alvezo.Streaming.Util;

namespace Alvezo.Streaming.Media.Video;

public struct VideoPacket
{
    public const int HeaderSize = 12;

    public DateTimeOffset Timestamp { get; set; }
    
    public FrameType FrameType { get; set; }
    
    public ReadOnlyMemory<byte> Data { get; set; }

    public static VideoPacket From(ArraySegment<byte> buffer)
    {
        var ticks = BinaryPrimitives.ReadInt64BigEndian(buffer);
        // Example: bytes 0x00 0x78 read as 120 minutes, an offset of +02:00.
        var offset = TimeSpan.FromMinutes(BinaryPrimitives.ReadInt16BigEndian(buffer[8..]));
        var timestamp = new DateTimeOffset(DateTime.FromBinary(ticks), offset);
        var frameType = (FrameType)BinaryPrimitives.ReadInt16BigEndian(buffer[10..]);

        // Data is a slice of the caller's array, not a copy.
        return new VideoPacket
        {
            Timestamp = timestamp,
            FrameType = frameType,
            Data = buffer[HeaderSize..],
        };
    }

    public void WriteHeaderTo(Span<byte> buffer)
    {
        BinaryPrimitives.WriteInt64BigEndian(buffer, Timestamp.DateTime.ToBinary());
        BinaryPrimitives.WriteInt16BigEndian(buffer.Slice(8), (short) Timestamp.Offset.TotalMinutes);
        BinaryPrimitives.WriteInt16BigEndian(buffer[10..], (short) FrameType);
    }
    
    public void WriteTo(Span<byte> buffer)
    {
        WriteHeaderTo(buffer);
        // The buffer must hold HeaderSize plus Data.Length bytes.
        Data.Span.CopyTo(buffer[HeaderSize..]);
    }

}
