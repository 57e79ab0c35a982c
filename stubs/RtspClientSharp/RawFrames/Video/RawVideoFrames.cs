// Stands in for RtspClientSharp's video frames. H.264/H.265 frames are Annex B (00 00 00 01 before each NAL unit);
// the parameter-set frames hold SPS/PPS (H.264) or VPS/SPS/PPS (H.265); JPEG frames are whole JFIF images.
namespace RtspClientSharp.RawFrames.Video;

public abstract class RawVideoFrame : RawFrame
{
    protected RawVideoFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
    public override RawFrameType Type => RawFrameType.Video;
}

public abstract class RawH264Frame : RawVideoFrame
{
    protected RawH264Frame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH264SpsPpsSegment : RawH264Frame
{
    public RawH264SpsPpsSegment(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH264IFrame : RawH264Frame
{
    public RawH264IFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH264PFrame : RawH264Frame
{
    public RawH264PFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public abstract class RawH265Frame : RawVideoFrame
{
    protected RawH265Frame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH265Parameters : RawH265Frame
{
    public RawH265Parameters(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH265IFrame : RawH265Frame
{
    public RawH265IFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawH265PFrame : RawH265Frame
{
    public RawH265PFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}

public class RawJpegFrame : RawVideoFrame
{
    public RawJpegFrame(DateTime timestamp, ArraySegment<byte> frameSegment) : base(timestamp, frameSegment) { }
}
