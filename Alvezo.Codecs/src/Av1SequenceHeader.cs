/*
 * Reads an AV1 sequence header OBU payload bit by bit with BitReader to find whether order hints
 * are enabled, how many bits they use and the maximum frame size. Fields are consumed strictly in
 * stream order. Most are read and dropped only to move the read position, because each later
 * field's position depends on the exact bit count before it. Parse returns null for a payload
 * under 10 bytes, for a failed CanRead check or for any exception, and an all-default instance for
 * a reduced still picture header. Av1FrameInfo.Parse reads enableOrderHint and orderHintBits to
 * locate the order hint in a frame header.
 */
namespace Alvezo.Codecs
{
    /// <summary>
    /// Information about an AV1 sequence header
    /// </summary>
    public class Av1SequenceHeader
    {
        /// <summary>
        /// When false, frame header parsing reads no order hint at all.
        /// </summary>
        public bool enableOrderHint = false;
        /// <summary>
        /// Width of the order hint in bits: 0 when order hints are disabled, otherwise 1 to 8, from
        /// a 3-bit field plus one.
        /// </summary>
        public int orderHintBits = 0;
        /// <summary>
        /// Maximum frame size in pixels, stored as the coded value plus one; stays 0 for a reduced
        /// still picture header.
        /// </summary>
        public int maxFrameWidth = 0;
        public int maxFrameHeight = 0;

        /// <summary>
        /// Parse AV1 sequence header OBU payload
        /// Simplified version - extracts orderHint flags
        /// </summary>
        public static Av1SequenceHeader? Parse(ReadOnlyMemory<byte> data, int offset, int size)
        {
            // size counts bytes starting at offset; payloads shorter than 10 bytes are rejected
            // before any bit is read.
            if (size < 10 || offset >= data.Length) return null;

            try
            {
                // The reader is bounded by offset + size, clamped to the buffer, so fields past
                // the payload fail CanRead or throw instead of reading into the bytes after it.
                var br = new BitReader(data, offset, size);

                int seq_profile = br.ReadBits(3);
                bool still_picture = br.ReadBit();
                bool reduced_still_picture_header = br.ReadBit();

                // A reduced header carries none of the fields below, so parsing stops here with
                // order hints disabled and zero dimensions.
                if (reduced_still_picture_header)
                {
                    return new Av1SequenceHeader
                    {
                        enableOrderHint = false,
                        orderHintBits = 0,
                        maxFrameWidth = 0,
                        maxFrameHeight = 0
                    };
                }

                // Parse full sequence header
                bool timing_info_present_flag = br.ReadBit();
                // These stay 0 when timing info is absent, which skips the decoder model reads
                // inside the operating point loop.
                int decoder_model_info_present_flag = 0;
                int buffer_delay_length_minus_1 = 0;
                int op_pt_set_cnt = 0;
                int initial_display_delay_present_flag = 0;

                if (timing_info_present_flag)
                {
                    // Checks 66 bits up front, covering the two 32-bit timing values and the flags
                    // around them.
                    if (!br.CanRead(1 + 32 + 32 + 1)) return null;
                    
                    uint num_units_in_display_tick = (uint)br.ReadBits(32);
                    uint time_scale = (uint)br.ReadBits(32);
                    bool equal_picture_interval = br.ReadBit();
                    
                    if (equal_picture_interval)
                    {
                        if (!br.CanRead(1)) return null;
                        // The uvlc value is discarded; reading it only moves the position past its
                        // variable-length code.
                        uint num_ticks_per_picture = br.ReadUvlc();
                    }
                    
                    if (!br.CanRead(1)) return null;
                    decoder_model_info_present_flag = br.ReadBit() ? 1 : 0;
                    if (decoder_model_info_present_flag != 0)
                    {
                        if (!br.CanRead(5 + 32 + 5 + 5)) return null;
                        
                        // Kept because it sets the width of the two delay fields skipped for each
                        // operating point below.
                        buffer_delay_length_minus_1 = br.ReadBits(5);
                        uint num_units_in_decoding_tick = (uint)br.ReadBits(32);
                        int buffer_removal_time_length_minus_1 = br.ReadBits(5);
                        int frame_presentation_time_length_minus_1 = br.ReadBits(5);
                    }
                }

                if (!br.CanRead(1)) return null;
                initial_display_delay_present_flag = br.ReadBit() ? 1 : 0;
                
                if (!br.CanRead(5)) return null;
                // Coded minus one, so the loop runs over 1 to 32 operating points.
                op_pt_set_cnt = br.ReadBits(5) + 1;
                
                for (int i = 0; i < op_pt_set_cnt; i++)
                {
                    if (!br.CanRead(12 + 5)) return null;
                    
                    int operating_point_idc = br.ReadBits(12);
                    int seq_level_idx = br.ReadBits(5);
                    
                    // The tier bit is present only for level indices above 7.
                    if (seq_level_idx > 7)
                    {
                        br.ReadBit(); // seq_tier
                    }

                    if (decoder_model_info_present_flag != 0)
                    {
                        if (br.CanRead(1))
                        {
                            bool decoder_model_present_for_this_op = br.ReadBit();
                            if (decoder_model_present_for_this_op)
                            {
                                // Skip decoder model parameters
                                int n = buffer_delay_length_minus_1 + 1;
                                // n bits for each of two delays plus one flag; for example,
                                // buffer_delay_length_minus_1 = 4 gives n = 5 and 11 bits.
                                if (!br.CanRead(n * 2 + 1)) return null;
                                br.ReadBits(n); // decoder_buffer_delay
                                br.ReadBits(n); // encoder_buffer_delay
                                br.ReadBit(); // low_delay_mode_flag
                            }
                        }
                    }

                    if (initial_display_delay_present_flag != 0)
                    {
                        if (br.CanRead(1))
                        {
                            bool initial_display_delay_present_for_this_op = br.ReadBit();
                            if (initial_display_delay_present_for_this_op)
                            {
                                if (br.CanRead(4))
                                    br.ReadBits(4); // initial_display_delay_minus_1
                            }
                        }
                    }
                }

                // Frame dimensions
                if (!br.CanRead(4 + 4)) return null;
                int frame_width_bits_minus_1 = br.ReadBits(4);
                int frame_height_bits_minus_1 = br.ReadBits(4);
                
                // Each size field is (bits_minus_1 + 1) bits wide; for example,
                // frame_width_bits_minus_1 = 10 gives an 11-bit field, and max_frame_width_minus_1
                // = 1919 yields maxWidth 1920.
                if (!br.CanRead(frame_width_bits_minus_1 + 1 + frame_height_bits_minus_1 + 1)) return null;
                int max_frame_width_minus_1 = br.ReadBits(frame_width_bits_minus_1 + 1);
                int max_frame_height_minus_1 = br.ReadBits(frame_height_bits_minus_1 + 1);

                int maxWidth = max_frame_width_minus_1 + 1;
                int maxHeight = max_frame_height_minus_1 + 1;

                // Frame ID numbers present
                if (!br.CanRead(1)) return null;
                bool frame_id_numbers_present_flag = br.ReadBit();
                if (frame_id_numbers_present_flag)
                {
                    if (!br.CanRead(4 + 3)) return null;
                    // Frame ID lengths are read only to advance; their values are not kept.
                    int delta_frame_id_length_minus_1 = br.ReadBits(4);
                    int additional_frame_id_length_minus_1 = br.ReadBits(3);
                }

                // Feature flags
                if (!br.CanRead(3)) return null;
                bool use_128x128_superblock = br.ReadBit();
                bool enable_filter_intra = br.ReadBit();
                bool enable_intra_edge_filter = br.ReadBit();

                // Inter prediction features (profile 0 normally has these)
                if (!br.CanRead(5)) return null;
                bool enable_interintra_compound = br.ReadBit();
                bool enable_masked_compound = br.ReadBit();
                bool enable_warped_motion = br.ReadBit();
                bool enable_dual_filter = br.ReadBit();
                // This flag decides whether the order hint bit count is read at the end.
                bool enable_order_hint = br.ReadBit();
                int orderHintBits = 0;

                if (enable_order_hint)
                {
                    // Skip jnt_comp and ref_mv
                    if (!br.CanRead(1 + 1)) return null;
                    br.ReadBit(); // enable_jnt_comp
                    br.ReadBit(); // enable_ref_frame_mvs

                    bool seq_choose_screen_content_tools = br.ReadBit();
                    // When the choose bit is set, the force bit is not read and is taken as true,
                    // so the reader position differs by one bit between the two cases.
                    bool seq_force_screen_content_tools = seq_choose_screen_content_tools || br.ReadBit();
                    if (seq_force_screen_content_tools)
                    {
                        bool seq_choose_integer_mv = br.ReadBit();
                        if (!seq_choose_integer_mv)
                            br.ReadBit(); // seq_force_integer_mv
                    }

                    if (!br.CanRead(3)) return null;
                    // A 3-bit field plus one; for example, 0b110 = 6 gives 7 order hint bits.
                    orderHintBits = br.ReadBits(3) + 1;
                }

                return new Av1SequenceHeader
                {
                    enableOrderHint = enable_order_hint,
                    orderHintBits = orderHintBits,
                    maxFrameWidth = maxWidth,
                    maxFrameHeight = maxHeight
                };
            }
            catch
            {
                // Any BitReader exception, such as reading past the payload end, becomes null just
                // like the failed CanRead checks.
                return null;
            }
        }
    }
}
