/*
 * Splits a byte stream of H.264 or H.265 NAL units into separate units and classifies them by
 * type. TryGetFrameNalOffsets turns the start offsets from NalUtils into (offset, size) pairs. For
 * each NAL type, it records in a NutIndicies object the index of each matching pair. GetSEI uses
 * those indices to slice out the SEI units and decode them. TryGetCodec guesses the codec from the
 * first NAL header, and FrameStartOffsets passes NAL positions to the codec-specific frame-start
 * search.
 */
using System.Text;

namespace Alvezo.Codecs
{
    /// <summary>
    /// Each list holds indices into the list returned by TryGetFrameNalOffsets, not byte offsets.
    /// </summary>
    public class NutIndicies
    {
        public List<int> Aud = new List<int>();
        public List<int> Vps = new List<int>();
        public List<int> Sps = new List<int>();
        public List<int> Pps = new List<int>();
        public List<int> Sei = new List<int>();
        public List<int> Slice = new List<int>();
    }

    public class H26x
    {
        /// <summary>
        /// Returns one (start, size) pair per NAL unit, where start is the offset NalOffsets
        /// reported. When no NAL is found it returns an empty list with keyframe false.
        /// </summary>
        public static List<(int, int)> TryGetFrameNalOffsets(ReadOnlySpan<byte> frame, H26xCodec codec, out NutIndicies nutIdx, out bool keyframe)
        {
            var retVal = new List<(int, int)>();
            nutIdx = new NutIndicies();
            keyframe = false;

            List<int> idx = NalUtils.NalOffsets(frame, codec);
            if (idx.Count == 0)
            {
                return retVal;
            }
            // Appending the frame length as a sentinel lets the last NAL end at the end of the
            // buffer.
            idx.Add(frame.Length);
            var cstart = idx[0];
            for (var i = 1; i < idx.Count; i++)
            {
                var cend = idx[i];

                var size = cend - cstart;
                var ix = retVal.Count;
                // Trailing zero bytes are not counted in size. A NAL at 0 whose successor starts
                // at 20, with bytes 18 and 19 zero, gets size 18. The loop stops before cstart, so
                // the size never drops below 1.
                for (var j = cend - 1; j > cstart; j--)
                {
                    if (frame[j] == 0)
                    {
                        size--;
                    }
                    else
                    {
                        break;
                    }
                }

                if (codec == H26xCodec.H264)
                {
                    // The header byte is read three bytes past the NAL offset.
                    var nu = H264.AsNUT(frame[cstart + 3]);

                    switch (nu)
                    {
                        case H264.NUT.AUD:
                            nutIdx.Aud.Add(ix);
                            break;
                        case H264.NUT.SPS:
                            nutIdx.Sps.Add(ix);
                            break;
                        case H264.NUT.PPS:
                            nutIdx.Pps.Add(ix);
                            break;
                        case H264.NUT.SEI:
                            nutIdx.Sei.Add(ix);
                            break;
                        // Only IDR and P set entries in Slice for H.264; NUT values not listed
                        // here are neither indexed nor affect keyframe.
                        case H264.NUT.IDR:
                            nutIdx.Slice.Add(ix);
                            keyframe = true;
                            break;
                        case H264.NUT.P:
                            nutIdx.Slice.Add(ix);
                            break;
                    }
                }

                if (codec == H26xCodec.H265)
                {
                    var nu = H265.AsNUT(frame[cstart + 3]);
                    switch (H265.AsNUT(frame[cstart + 3]))
                    {
                        case H265.NUT.AUD:
                            nutIdx.Aud.Add(ix);
                            break;
                        case H265.NUT.VPS:
                            nutIdx.Vps.Add(ix);
                            break;
                        case H265.NUT.SPS:
                            nutIdx.Sps.Add(ix);
                            break;
                        case H265.NUT.PPS:
                            nutIdx.Pps.Add(ix);
                            break;
                        case H265.NUT.SEI:
                            nutIdx.Sei.Add(ix);
                            break;
                    }
                    // The bounds check keeps the read of frame[cstart + 5] inside this NAL.
                    // keyframe takes its value from the last frame-start slice, so a later non-key
                    // slice sets it back to false.
                    if (cstart + 5 < cend && H265.IsFrameStart(nu, frame[cstart + 5]))
                    {
                        keyframe = H265.IsKeyFrame(nu);
                        nutIdx.Slice.Add(ix);
                    }
                }

                retVal.Add((cstart, size));
                cstart = cend;
            }

            return retVal;
        }

        /// <summary>
        /// Returns Unknown when no NAL is found or fewer than 4 bytes remain from it. Otherwise it
        /// returns H265 if the header byte parses as an H.265 AUD or VPS, and H264 for anything
        /// else, including data that is neither.
        /// </summary>
        public static H26xCodec TryGetCodec(ReadOnlySpan<byte> data)
        {
            var cix = NalUtils.FindNextNalFast(data);

            if (cix == -1 || cix > data.Length - 4)
            {
                return H26xCodec.Unknown;
            }

            if (H265.AsNUT(data[cix + 3]) is H265.NUT.AUD or H265.NUT.VPS)
            {
                return H26xCodec.H265;
            }
            return H26xCodec.H264;
        }

        public static List<int> FrameStartOffsets(H26xCodec codec, ReadOnlySpan<byte> data)
        {
            // Offsets are found with H26xCodec.Unknown whatever codec is passed; any codec other
            // than H264, Unknown included, takes the H.265 path.
            var nalPositions = NalUtils.NalOffsets(data, H26xCodec.Unknown);
            if (codec != H26xCodec.H264)
            {
                return H265.FrameStartOfsFromNalPostions(data, nalPositions);
            }

            return H264.FrameStartOfsFromNalPostions(data, nalPositions);
        }

        /// <summary>
        /// Returns the SEI payloads decoded by H26xSEI.TryDecode, keyed by their Guid and converted
        /// from UTF-8. Dictionary.Add throws if two SEI units in the frame yield the same Guid.
        /// </summary>
        public static Dictionary<Guid, string> GetSEI(H26xCodec codec, ReadOnlyMemory<byte> frame)
        {
            var ret = new Dictionary<Guid, string>();

            var NalPositions = H26x.TryGetFrameNalOffsets(frame.Span, codec, out var nutidx, out var keyframe);

            if (nutidx.Sei.Count >= 0)
            {
                foreach (var i in nutidx.Sei)
                {
                    var nal = frame.Slice(NalPositions[i].Item1, NalPositions[i].Item2);

                    if (H26xSEI.TryDecode(codec, nal.Span, out var g, out var s))
                    {
                        ret.Add(g, Encoding.UTF8.GetString(s));
                    }
                }
            }
            return ret;
        }
    }
}
