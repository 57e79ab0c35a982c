/*
 * Connects raw channel packets and VideoPacket frames. The handler checks the length and parses
 * each packet before calling HandleFrameAsync, while the writer sends a stack-allocated header and
 * the frame bytes as two segments.
 */
namespace Alvezo.Streaming.Media.Video;

public abstract class VideoPacketHandler : IPacketHandler
{
    protected abstract ValueTask HandleFrameAsync(VideoPacket packet, CancellationToken cancel);

    public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
        // Packets shorter than the 12-byte header are dropped without parsing.
        if (packet.Count < VideoPacket.HeaderSize)
        {
            return ValueTask.CompletedTask;
        }

        VideoPacket frame;
        // Header values that cannot form a DateTimeOffset, such as an offset beyond ±14 hours,
        // throw ArgumentException, and that frame is dropped.
        try
        {
            frame = VideoPacket.From(packet);
        }
        catch (ArgumentException)
        {
            return ValueTask.CompletedTask;
        }
        
        return HandleFrameAsync(frame, cancel);
    }
}

public class VideoPacketWriter : IVideoPacketWriter
{
    IPacketChannelWriter _channelWriter;
    
    public VideoPacketWriter(IPacketChannelWriter channelWriter)
    {
        _channelWriter = channelWriter;
    }

    public ValueTask WriteAsync(VideoPacket packet, CancellationToken cancel)
    {
        // The header lives on the stack and the data span is not copied, so both are valid only
        // during the channel writer call.
        Span<byte> headerBuffer = stackalloc byte[VideoPacket.HeaderSize];
        packet.WriteHeaderTo(headerBuffer);

        var segmentedPacket = new SegmentedPacket2
        {
            Segment0 = headerBuffer[..VideoPacket.HeaderSize],
            Segment1 = packet.Data.Span
        };
        
        return _channelWriter.WriteAsync(segmentedPacket, cancel);
    }
}
