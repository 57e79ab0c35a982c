/*
 * Reads an H.264 sequence parameter set to get the cropped picture size, and defines plain classes
 * that hold SPS, VUI, HRD and scaling list values. H264SPS.Parse reads every field in syntax order
 * through one H26xBitstream. It hands that same reader to scaling_list for each present scaling
 * list and to hdr_parameters for each HRD block, so both helpers advance the shared read position.
 * Only the macroblock counts, the field flag, the chroma format and the crop offsets feed the
 * result; the other fields are read to reach later ones. H264SpsData.Dimension repeats the size
 * math on stored fields.
 */
namespace Alvezo.Codecs
{
    /// <summary>
    /// Holds only static methods and keeps no state, so each Parse call works on its own buffer and
    /// reader.
    /// </summary>
    public class H264SPS
    {
        /// <summary>
        /// Reads a delta-coded scaling list. A next scale of 0 repeats the last value for the rest
        /// of the list, and at j = 0 it selects the default matrix.
        /// </summary>
        private static void scaling_list(H26xBitstream bs, int idx, ref int[,] scalingList, int sizeOfScalingList, ref bool useDefaultScalingMatrixFlag)
        {
            // Both start at 8, so a first delta of 0 keeps nextScale at 8 and the list starts at 8
            // instead of selecting the default matrix.
            int lastScale = 8;
            int nextScale = 8;
            for (int j = 0; j < sizeOfScalingList; j++)
            {
                // Once nextScale reaches 0, no more deltas are read for this list, so the reader
                // stops consuming bits for it while the remaining entries copy lastScale.
                if (nextScale != 0)
                {
                    int delta_scale = bs.se();
                    // Adding 256 before the modulo keeps negative deltas in 0..255. For example,
                    // last 8 with delta -10 gives 254.
                    nextScale = (lastScale + delta_scale + 256) % 256;
                    // Written only while deltas are still being read. A true value set at j = 0
                    // also ends the reads, so it is never overwritten afterwards.
                    useDefaultScalingMatrixFlag = (j == 0 && (nextScale == 0));
                }
                // With entries 8 and 12, a delta of -12 gives (12 - 12 + 256) % 256 = 0, so this
                // entry and every later one become 12.
                scalingList[idx, j] = (nextScale == 0) ? lastScale : nextScale;
                lastScale = scalingList[idx, j];
            }
        }

        /// <summary>
        /// Reads only to move the bitstream past the HRD block; the values are discarded. The field
        /// widths used here are read as they stand.
        /// </summary>
        private static void hdr_parameters(H26xBitstream bs)
        {
            // This value is used as the loop bound, and the loop runs one more time than it, so 0
            // gives one pass.
            int num_units_in_tick = bs.ue();
            int time_scale = bs.u(4);
            int fixed_frame_rate_flag = bs.u(4);
            // The 64-entry size matches the range check below, which allows indexes 0..63.
            int[] low_delay_hrd_flag = new int[64];
            int[] pic_struct_present_flag = new int[64];
            bool[] cpb_dpb_delays_present_flag = new bool[64];

            // Bounds the loop count to 64 so a corrupt value cannot overrun the arrays or loop for
            // a long time.
            if (num_units_in_tick < 0 || num_units_in_tick >= low_delay_hrd_flag.Length)
                throw new InvalidDataException($"hrd cpb count out of range: {num_units_in_tick}");

            // The bound is inclusive, matching a count that is stored minus 1.
            for (int i = 0; i <= num_units_in_tick; i++)
            {
                low_delay_hrd_flag[i] = bs.ue();
                pic_struct_present_flag[i] = bs.ue();
                cpb_dpb_delays_present_flag[i] = bs.b();
            }
            
            // Four 5-bit fields close the block; they are read only to advance the reader.
            int unused0 = bs.u(5);
            int unused1 = bs.u(5);
            int unused2 = bs.u(5);
            int unused3 = bs.u(5);
        }

        /// <summary>
        /// Returns the cropped picture size in pixels. Every field before the size must be consumed
        /// in order, because each ue/se field has variable length.
        /// </summary>
        public static (ushort w, ushort h) Parse(ReadOnlyMemory<byte> spsData)
        {
            ushort Width = 0;
            ushort Height = 0;
            // The reader works over the span for the length of this call, and the NAL type tells
            // it which unit it is parsing.
            var bs = new H26xBitstream(spsData.Span, H264.NUT.SPS);
            // profile_idc chooses below whether the chroma, bit depth and scaling fields are
            // present at all.
            int profile_idc = bs.u(8);
            bool constraint_set0_flag = bs.b();
            bool constraint_set1_flag = bs.b();
            bool constraint_set2_flag = bs.b();
            bool constraint_set3_flag = bs.b();
            bool constraint_set4_flag = bs.b();
            bool constraint_set5_flag = bs.b();
            bool constraint_set6_flag = bs.b();
            bool constraint_set7_flag = bs.b();
            int level_idc = bs.u(8);
            int seq_parameter_set_id = bs.ue();

            // Profiles without the chroma field keep 1 here, so cropping below uses the 4:2:0 crop
            // units of 2 by 2.
            int chroma_format_idc = 1;
            bool separate_colour_plane_flag = false;
            // Only these profiles carry chroma format, bit depth and scaling matrix fields; other
            // profiles go straight to frame_num.
            switch (profile_idc)
            {
                case 100:  // High
                case 110:  // High 10
                case 122:  // High 4:2:2
                case 244:  // High 4:4:4
                case 44:  // CAVLC 4:4:4
                case 83:  // Scalable Baseline
                case 86:  // Scalable High
                    {
                        // Only a value of 3 is followed by the separate colour plane bit.
                        chroma_format_idc = bs.ue();
                        if (chroma_format_idc == 3)
                        {
                            separate_colour_plane_flag = bs.b();
                        }

                        int bit_depth_luma_minus8 = bs.ue();
                        int bit_depth_chroma_minus8 = bs.ue();
                        bool qpprime_y_zero_transform_bypass_flag = bs.b();
                        // When this is false, no scaling list bits follow and parsing goes on with
                        // the bit depth values already consumed.
                        bool seq_scaling_matrix_present_flag = bs.b();

                        if (seq_scaling_matrix_present_flag)
                        {
                            int[,] scalingList4x4 = new int[6, 16];
                            bool[] useDefaultScalingMatrix4x4 = new bool[6];
                            int[,] scalingList8x8 = new int[6, 64];
                            bool[] useDefaultScalingMatrix8x8 = new bool[6];
                            // Sized 16, though the loop below fills at most 12 entries.
                            bool[] seq_scaling_list_present = new bool[16];
                            // There are 6 lists of 4x4 plus 2 of 8x8, or 6 of 8x8 for 4:4:4.
                            // Entries from index 6 go to the 8x8 table, which has room for all 6.
                            for (int i = 0; i < ((chroma_format_idc != 3) ? 8 : 12); i++)
                            {
                                // Each list has its own presence bit; an absent list consumes no
                                // more bits.
                                seq_scaling_list_present[i] = bs.b();
                                if (seq_scaling_list_present[i])
                                {
                                    // Used only when i is 6 or more, mapping entries 6..11 to rows
                                    // 0..5 of the 8x8 table.
                                    int i4x4 = i - 6;
                                    // 4x4 lists hold 16 entries and 8x8 lists hold 64, which sets
                                    // how many values scaling_list fills.
                                    if (i < 6) scaling_list(bs, i, ref scalingList4x4, 16, ref useDefaultScalingMatrix4x4[i]);
                                    else scaling_list(bs, i4x4, ref scalingList8x8, 64, ref useDefaultScalingMatrix8x8[i4x4]);
                                }
                            }
                        }
                        break;
                    }
                default: break;
            }

            // Read only to advance; frame_num size is not needed for the picture size.
            int log2_max_frame_num_minus4 = bs.ue();
            // Only types 0 and 1 carry extra fields; any other value goes straight to
            // max_num_ref_frames.
            int pic_order_cnt_type = bs.ue();

            if (pic_order_cnt_type == 0)
            {
                int log2_max_pic_order_cnt_lsb_minus4 = bs.ue();

            }
            else if (pic_order_cnt_type == 1)
            {
                bool delta_pic_order_always_zero_flag = bs.b();
                int offset_for_non_ref_pic = bs.se();
                int offset_for_top_to_bottom_field = bs.se();
                // A count of 0 skips the loop, so no offsets are read.
                int num_ref_frames_in_pic_order_cnt_cycle = bs.ue();
                // Each entry has variable length, so all must be read even though the values are
                // dropped.
                for (int i = 0; i < num_ref_frames_in_pic_order_cnt_cycle; i++)
                {
                    int offset_for_ref_frame = bs.se();
                }
            }

            int max_num_ref_frames = bs.ue();
            bool gaps_in_frame_num_value_allowed_flag = bs.b();
            // Both sizes are stored minus 1 and in units of macroblocks or map units, not pixels.
            int pic_width_in_mbs_minus1 = bs.ue();
            int pic_height_in_map_units_minus1 = bs.ue();
            // When false, each map unit spans two fields, which doubles the height below and adds
            // the adaptive flag.
            bool frame_mbs_only_flag = bs.b();
            if (!frame_mbs_only_flag)
            {
                bool mb_adaptive_frame_field_flag = bs.b();
            }

            bool direct_8x8_inference_flag = bs.b();
            // When false, the crop offsets stay 0 and are not read.
            bool frame_cropping_flag = bs.b();
            int frame_crop_left_offset = 0;
            int frame_crop_right_offset = 0;
            int frame_crop_top_offset = 0;
            int frame_crop_bottom_offset = 0;

            // Size comes in macroblocks of 16 pixels, coded minus 1. For example, 119 and 67 give
            // 1920x1088.
            Width = (ushort)((pic_width_in_mbs_minus1 + 1) * 16);
            // For field coding, 33 map units minus 1 gives 2 * 34 * 16 = 1088.
            Height = (ushort)((frame_mbs_only_flag ? 1 : 2) * (pic_height_in_map_units_minus1 + 1) * 16);
            if (frame_cropping_flag)
            {
                // The crop unit follows the chroma format and doubles vertically for field coding.
                // For example, a bottom offset of 4 in 4:2:0 frames turns 1088 into 1080.
                int chromaArrayType = separate_colour_plane_flag ? 0 : chroma_format_idc;
                // Horizontal crop unit is 2 for chroma types 1 and 2, and 1 for type 0 (monochrome
                // or separate planes) and type 3.
                int cropUnitX = (chromaArrayType == 1 || chromaArrayType == 2) ? 2 : 1;
                // For 4:2:0 with field coding this is 2 * 2 = 4, so each offset step removes four
                // rows.
                int cropUnitY = ((chromaArrayType == 1) ? 2 : 1) * (frame_mbs_only_flag ? 1 : 2);

                // Offsets are read in the order left, right, top, bottom, matching the syntax.
                frame_crop_left_offset = bs.ue();
                frame_crop_right_offset = bs.ue();
                frame_crop_top_offset = bs.ue();
                frame_crop_bottom_offset = bs.ue();

                // For 4:2:0 a right offset of 8 removes 16 columns, turning 1920 into 1904.
                Width -= (ushort)(cropUnitX * frame_crop_left_offset);
                Width -= (ushort)(cropUnitX * frame_crop_right_offset);
                // The vertical unit is used for vertical crop.
                Height -= (ushort)(cropUnitY * frame_crop_top_offset);
                Height -= (ushort)(cropUnitY * frame_crop_bottom_offset);
            }

            // Nothing after this point changes Width or Height, so the VUI fields below only move
            // the reader.
            bool vui_parameters_present_flag = bs.b();

            if (vui_parameters_present_flag)
            {
                bool aspect_ratio_info_present_flag = bs.b();
                if (aspect_ratio_info_present_flag)
                {
                    int aspect_ratio_idc = bs.u(8);
                    // Only 255 is followed by explicit 16-bit width and height values.
                    if (aspect_ratio_idc == 255)
                    {
                        int sar_width = bs.u(16);
                        int sar_height = bs.u(16);
                    }
                }

                bool overscan_info_present_flag = bs.b();
                if (overscan_info_present_flag)
                {
                    bool overscan_appropriate_flag = bs.b();
                }

                bool video_signal_type_present_flag = bs.b();
                if (video_signal_type_present_flag)
                {
                    // Read only to advance; video format, range and colour values do not change
                    // the size.
                    int video_format = bs.u(3);
                    bool video_full_range_flag = bs.b();
                    bool colour_description_present_flag = bs.b();
                    if (colour_description_present_flag)
                    {
                        int colour_primaries = bs.u(8);
                        int transfer_characteristics = bs.u(8);
                        int matrix_coefficients = bs.u(8);
                    }
                }

                bool chroma_loc_info_present_flag = bs.b();
                if (chroma_loc_info_present_flag)
                {
                    int chroma_sample_loc_type_top_field = bs.ue();
                    int chroma_sample_loc_type_bottom_field = bs.ue();
                }

                bool timing_info_present_flag = bs.b();
                if (timing_info_present_flag)
                {
                    // Each 32-bit field is read into an int and dropped.
                    int num_units_in_tick = bs.u(32);
                    int time_scale = bs.u(32);
                    bool fixed_frame_rate_flag = bs.b();
                }

                bool nal_hrd_parameters_present_flag = bs.b();
                if (nal_hrd_parameters_present_flag)
                {
                    // The same helper serves both NAL and VCL blocks, each moving the reader past
                    // its own block.
                    hdr_parameters(bs);
                }
                bool vcl_hrd_parameters_present_flag = bs.b();
                if (vcl_hrd_parameters_present_flag)
                {
                    hdr_parameters(bs);
                }
                // The low delay bit exists only when at least one HRD block was present.
                if (nal_hrd_parameters_present_flag || vcl_hrd_parameters_present_flag)
                {
                    bool low_delay_hrd_flag = bs.b();
                }

                bool pic_struct_present_flag = bs.b();
                bool bitstream_restriction_flag = bs.b();
                if (bitstream_restriction_flag)
                {
                    bool motion_vectors_over_pic_boundaries_flag = bs.b();
                    // These values are variable length, so each must be read even though none is
                    // kept.
                    int max_bytes_per_pic_denom = bs.ue();
                    int max_bits_per_mb_denom = bs.ue();
                    int log2_max_mv_length_horizontal = bs.ue();
                    int log2_max_mv_length_vertical = bs.ue();
                    int num_reorder_frames = bs.ue();
                    int max_dec_frame_buffering = bs.ue();
                }
            }

            // Returns the size computed before the VUI fields, which none of the later reads
            // change.
            return ((ushort)Width, (ushort)Height);
        }





    }
    /// <summary>
    /// A plain field holder for SPS values. Defaults follow the values assumed when a flag is
    /// absent.
    /// </summary>
    public class H264SpsData
    {
        public int profile_idc;
        /// <summary>
        /// Starts true while the other constraint flags start false.
        /// </summary>
        public bool constraint_set0_flag = true;
        public bool constraint_set1_flag;
        public bool constraint_set2_flag;
        public bool constraint_set3_flag;
        public bool constraint_set4_flag;
        public bool constraint_set5_flag;
        public bool constraint_set6_flag;
        public bool constraint_set7_flag;
        public int level_idc;
        public int seq_parameter_set_id;
        /// <summary>
        /// Defaults to 1, the value Parse also assumes for profiles without the chroma field.
        /// </summary>
        public int chroma_format_idc = 1;
        public bool separate_colour_plane_flag;
        public int bit_depth_luma_minus8;
        public int bit_depth_chroma_minus8;
        public bool qpprime_y_zero_transform_bypass_flag;
        public bool seq_scaling_matrix_present_flag;
        /// <summary>
        /// Twelve slots, the largest number of lists Parse reads for 4:4:4; every slot starts null.
        /// </summary>
        public ScalingList[] scaling_lists = new ScalingList[12];
        public int log2_max_frame_num_minus4;
        public int pic_order_cnt_type;
        public int log2_max_pic_order_cnt_lsb_minus4;
        public bool delta_pic_order_always_zero_flag;
        public int offset_for_non_ref_pic;
        public int offset_for_top_to_bottom_field;
        public int num_ref_frames_in_pic_order_cnt_cycle;
        /// <summary>
        /// Starts empty; a count of 0 in num_ref_frames_in_pic_order_cnt_cycle matches this empty
        /// array.
        /// </summary>
        public int[] offset_for_ref_frame = [];
        public int max_num_ref_frames;
        public bool gaps_in_frame_num_value_allowed_flag;
        public int frame_width_in_mbs_minus1;
        public int frame_height_in_map_units_minus1;
        /// <summary>
        /// Starts true, so Dimension uses one map unit per frame row unless this is changed.
        /// </summary>
        public bool frame_mbs_only_flag = true;
        public bool mb_adaptive_frame_field_flag;
        public bool direct_8x8_inference_flag = true;
        public bool frame_cropping_flag;
        public int frame_crop_left_offset;
        public int frame_crop_right_offset;
        public int frame_crop_top_offset;
        public int frame_crop_bottom_offset;
        public bool vui_parameters_present_flag;
        /// <summary>
        /// Created up front, so vui is never null even when vui_parameters_present_flag is false.
        /// </summary>
        public VuiParameters vui = new VuiParameters();
        /// <summary>
        /// Same size calculation as H264SPS.Parse, but in int, so an oversized crop gives a
        /// negative size instead of wrapping.
        /// </summary>
        public (int w, int h) Dimension()
        {
            // For example 119 stored gives (119 + 1) * 16 = 1920.
            int Width = (this.frame_width_in_mbs_minus1 + 1) * 16;
            int Height = (this.frame_mbs_only_flag ? 1 : 2) * (this.frame_height_in_map_units_minus1 + 1) * 16;
            if (this.frame_cropping_flag)
            {
                int chromaArrayType = this.separate_colour_plane_flag ? 0 : this.chroma_format_idc;
                int cropUnitX = (chromaArrayType == 1 || chromaArrayType == 2) ? 2 : 1;
                // Field coding doubles the vertical unit, giving 4 for 4:2:0 and 2 for other
                // chroma types.
                int cropUnitY = ((chromaArrayType == 1) ? 2 : 1) * (this.frame_mbs_only_flag ? 1 : 2);

                Width -= cropUnitX * this.frame_crop_left_offset;
                Width -= cropUnitX * this.frame_crop_right_offset;
                Height -= cropUnitY * this.frame_crop_top_offset;
                Height -= cropUnitY * this.frame_crop_bottom_offset;
            }

            // A crop of 1000 units of 2 on a 1920 width gives -80 rather than a wrapped value.
            return (Width, Height);
        }
    }

    public class ScalingList
    {
        /// <summary>
        /// Starts empty, so code reading it must check the length before indexing.
        /// </summary>
        public int[] scaling_factors = [];
        public bool use_default_scaling_matrix;
    }

    public class VuiParameters
    {
        public bool aspect_ratio_info_present_flag;
        public int aspect_ratio_idc;
        /// <summary>
        /// Width and height default to 1, giving a 1:1 ratio while the ratio info is absent.
        /// </summary>
        public int sar_width = 1;
        public int sar_height = 1;
        public bool overscan_info_present_flag;
        public bool overscan_appropriate_flag;
        public bool video_signal_type_present_flag;
        /// <summary>
        /// These start at non-zero defaults that stay in place while the matching presence flag is
        /// false.
        /// </summary>
        public int video_format = 5;
        public bool video_full_range_flag;
        public bool colour_description_present_flag;
        public int colour_primaries = 2;
        public int transfer_characteristics = 2;
        public int matrix_coefficients = 2;
        public bool chroma_loc_info_present_flag;
        public int chroma_sample_loc_type_top_field;
        public int chroma_sample_loc_type_bottom_field;
        public bool timing_info_present_flag;
        /// <summary>
        /// Held as uint, while H264SPS.Parse reads the same 32-bit fields into int.
        /// </summary>
        public uint num_units_in_tick;
        public uint time_scale;
        public bool fixed_frame_rate_flag;
        public bool nal_hrd_parameters_present_flag;
        /// <summary>
        /// Both HRD objects are created up front, so they are never null whether or not their
        /// presence flags are set.
        /// </summary>
        public HrdParameters nal_hrd = new HrdParameters();
        public bool vcl_hrd_parameters_present_flag;
        public HrdParameters vcl_hrd = new HrdParameters();
        public bool low_delay_hrd_flag;
        public bool pic_struct_present_flag;
        public bool bitstream_restriction_flag;
        public bool motion_vectors_over_pic_boundaries_flag;
        public int max_bytes_per_pic_denom;
        public int max_bits_per_mb_denom;
        public int log2_max_mv_length_horizontal;
        public int log2_max_mv_length_vertical;
        public int num_reorder_frames;
        public int max_dec_frame_buffering;
    }

    /// <summary>
    /// cpb_cnt_minus1 is stored minus 1, so 0 stands for one CPB entry in the cpb list.
    /// </summary>
    public class HrdParameters
    {
        public int cpb_cnt_minus1;
        public int bit_rate_scale;
        public int cpb_size_scale;
        public List<HrdCpb> cpb = [];
        public int initial_cpb_removal_delay_length_minus1;
        public int cpb_removal_delay_length_minus1;
        public int dpbTrace_delay_length_minus1;
        public int time_offset_length;
    }

    /// <summary>
    /// Bit rate and buffer size are stored minus 1, so 0 stands for a value of 1.
    /// </summary>
    public class HrdCpb
    {
        public int bit_rate_value_minus1;
        public int cpb_size_value_minus1;
        public bool cbr_flag;
    }

}
