namespace Alvezo.Codecs;

/// <summary>
/// Represents a AV1 frame, which can contain multiple OBUs (Open Bitstream Units).
/// </summary>
public class Av1Frame
{
    public List<AV1Obu> Obus = [];
    private bool isKeyframe;
    private Av1SequenceHeader? sps;
    private int frameLength;
    private byte[] spsData = [];

    /// <summary>
    /// Walks OBUs from the start of the buffer until a second temporal delimiter, an invalid OBU or
    /// the end of the data. Inputs shorter than 4 bytes leave the frame empty with length 0.
    /// </summary>
    public Av1Frame(ReadOnlyMemory<byte> data)
    {
        if (data.Length < 4) return;

        int start = 0;
        int rl = data.Length;
        while (start < data.Length)
        {
            var o = new AV1Obu(data, start);
            if (!o.Valid) break;

            int sz = (int)o.TotalSize;
            var type = o.ObuType;
            Obus.Add(o);

            // A delimiter at offset 0 opens this frame. One found later belongs to the next frame,
            // so the length is set to that offset.
            if (start == 0 && type == ObuType.TemporalDelimiter)
            {
                // temporal delimiter signals the start of a new frame
                // this is the frame boundary
                start += sz;
                rl -= sz;
            }
            else if (type == ObuType.TemporalDelimiter)
            {
                frameLength = start;
                break;
            }
            else
            {
                if (type == ObuType.SequenceHeader)
                {
                    // save the sps data for later use
                    spsData = new byte[sz];
                    // The full OBU, header included, is copied so it stays valid after the source
                    // buffer goes away.
                    data.Slice(start, sz).CopyTo(spsData);

                    int payloadOffset = o.PayloadOffset;
                    int payloadSize = (int)o.ObuSize;

                    // The parser gets the payload only, without the OBU header.
                    sps = Av1SequenceHeader.Parse(data, payloadOffset, payloadSize);

                }
                if (o.IsKeyFrame)
                {
                    isKeyframe = true;
                }

                start += sz;
                rl -= sz;

                // A zero-size OBU would never advance start, so this stops an endless loop.
                if (sz <= 0)
                {
                    break;
                }
            }
        }
        // A zero length means no second delimiter was found. The consumed byte count is used
        // instead, which may stop short of the end if an invalid OBU ended the walk.
        if (frameLength == 0)
        {
            frameLength = start; // if no temporal delimiter, consider the whole data is one frame
        }
    }

    public bool HasSps => spsData.Length > 0;

    public Av1SequenceHeader? Sps => sps;
    public ReadOnlyMemory<byte> SpsData => spsData;
    public bool IsKeyframe => isKeyframe;

    public int FrameLength => frameLength;
};
