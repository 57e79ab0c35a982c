/*
 * Remembers the latest SPS and PPS NAL bodies, stored without the three start-code bytes, and
 * reports per frame whether it is a key frame and whether a parameter set is still unknown. Values
 * persist across calls, so a key frame without its own SPS or PPS keeps the earlier ones.
 */
namespace Alvezo.Codecs;

public class H26xSPSPPSInserter(H26xCodec codec)
{
    private H26xCodec Codec { get; } = codec;
    public byte[] Sps { get; private set; } = [];
    public byte[] Pps { get; private set; } = [];
    public (bool, bool) Update(ReadOnlyMemory<byte> frame)
    {
        // nutIndicies holds positions in nals, whose items are a start offset and a length counted
        // with the start code.
        var nals = H26x.TryGetFrameNalOffsets(frame.Span, Codec, out NutIndicies nutIndicies, out var isIdr);
        var spsIndex = nutIndicies.Sps.Count > 0 ? nutIndicies.Sps[0] : -1;
        var ppsIndex = nutIndicies.Pps.Count > 0 ? nutIndicies.Pps[0] : -1;
        if (isIdr)
        {
            if (spsIndex >= 0)
            {
                var sps = nals[spsIndex];
                Sps = frame.Slice(sps.Item1 + 3, sps.Item2 - 3).ToArray();
            }
            if (ppsIndex >= 0)
            {
                var pps = nals[ppsIndex];
                Pps = frame.Slice(pps.Item1 + 3, pps.Item2 - 3).ToArray();
            }
            if (Sps.Length == 0 || Pps.Length == 0)
            {
                Console.WriteLine("i");
                return (true, true);
            }
            return (true, false);
        }
        return (false, false);
    }
    /// <summary>
    /// Reads NAL types as H.264 whatever Codec is, and takes SPS and PPS from any frame, not only
    /// key frames.
    /// </summary>
    public (bool, bool) Update(ReadOnlySpan<byte> frame, List<(int, int)> nals)
    {
        bool iFrame = false;
        foreach (var nal in nals)
        {
            switch (H264.AsNUT(frame[nal.Item1 + 3]))
            {
                case H264.NUT.SPS:
                    Sps = frame.Slice(nal.Item1 + 3, nal.Item2 - 3).ToArray();
                    break;
                case H264.NUT.PPS:
                    Pps = frame.Slice(nal.Item1 + 3, nal.Item2 - 3).ToArray();
                    break;
                case H264.NUT.IDR:
                    iFrame = true;
                    break;
            }
        }
        return (iFrame, iFrame && (Sps.Length == 0 || Pps.Length == 0));
    }
}
