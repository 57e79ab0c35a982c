namespace Alvezo.Codecs
{
    /// <summary>
    /// Information about a parsed AV1 frame header
    /// </summary>
    public class Av1FrameInfo
    {
        public bool noShow = false;
        public bool hasOrderHint = false;
        public int orderHint = 0;
        public string frameType = "";

        /// <summary>
        /// Parse frame header information
        /// </summary>
        public static Av1FrameInfo Parse(byte[] data, int offset, int size, Av1SequenceHeader seqHeader)
        {
            var info = new Av1FrameInfo();

            if (size < 1 || offset >= data.Length)
                return info;

            try
            {
                var br = new BitReader(data, offset, size);

                // Frame header syntax for AV1 (simplified)
                bool show_existing_frame = br.ReadBit();

                if (show_existing_frame)
                {
                    info.frameType = "[SHOW_EXISTING]";
                    info.noShow = false;
                    // The 3-bit index is read only to move the reader past it; order hint stays
                    // unset for shown existing frames.
                    if (seqHeader.enableOrderHint)
                    {
                        int frame_to_show_map_idx = br.ReadBits(3);
                        // orderHint for show_existing would come from reference
                    }
                    return info;
                }

                int frame_type = br.ReadBits(2);
                bool show_frame = br.ReadBit();

                string[] frameTypes = { "KEY_FRAME", "INTER_FRAME", "INTRA_ONLY_FRAME", "SWITCH_FRAME" };
                // frame_type is 2 bits, so it is always 0..3 and the fallback never triggers.
                string typeStr = frame_type < frameTypes.Length ? frameTypes[frame_type] : "UNKNOWN";

                info.frameType = $"[{typeStr}{(show_frame ? "" : " (no_show)")}]";
                info.noShow = !show_frame;

                // When order hints are disabled, orderHint stays 0 and hasOrderHint stays false.
                if (seqHeader.enableOrderHint)
                {
                    bool error_resilient_mode = false;
                    if (!show_frame)
                    {
                        br.ReadBit(); // showable_frame
                    }
                    if (frame_type == 3 || (frame_type == 0 && show_frame))
                    {
                        error_resilient_mode = true;
                    }
                    else
                    {
                        error_resilient_mode = br.ReadBit();
                    }

                    bool disable_cdf_update = br.ReadBit();
                    br.ReadBit(); // allow_screen_content_tools

                    // frame_size_override_flag precedes the order hint for every frame type
                    // except SWITCH_FRAME, where it is implied. The order hint read after it
                    // depends on this exact bit count.
                    if (frame_type != 3) // not SWITCH_FRAME
                    {
                        br.ReadBit(); // frame_size_override_flag
                    }

                    // order_hint if present
                    if (seqHeader.orderHintBits > 0)
                    {
                        info.orderHint = br.ReadBits(seqHeader.orderHintBits);
                        info.hasOrderHint = true;
                    }
                }

                return info;
            }
            catch
            {
                return info;
            }
        }
    }
}
