// Stands in for RtspClientSharp's RawFrame and RawXmlFrame: one received frame, its bytes and time.
namespace RtspClientSharp.RawFrames;

public enum RawFrameType
{
    Video,
    Audio,
    Metadata
}

public abstract class RawFrame
{
    protected RawFrame(DateTime timestamp, ArraySegment<byte> frameSegment)
    {
        Timestamp = timestamp;
        FrameSegment = frameSegment;
    }

    public DateTime Timestamp { get; }
    public ArraySegment<byte> FrameSegment { get; }
    public abstract RawFrameType Type { get; }
}

/// <summary>One ONVIF metadata XML chunk (RTP payload up to the marker bit).</summary>
public class RawXmlFrame : RawFrame
{
    public RawXmlFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
    public override RawFrameType Type => RawFrameType.Metadata;
}
