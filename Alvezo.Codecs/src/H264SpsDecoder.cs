/*
 * Parses an H.264 sequence parameter set NAL unit into an H264SpsData. Parse wraps the bytes in an
 * H26xBitstream, which skips any start code and the header byte and strips emulation prevention
 * bytes. It then reads each syntax element in stream order and calls ReadScalingList,
 * ReadVuiParameters and ReadHrdParameters for the optional nested structures. Whether a field is
 * read depends on flags or values read before it, so the order of reads must match the bitstream
 * exactly and match the order H264SpsEncoder writes in. Malformed or wrong-type input ends in an
 * exception rather than a partial result.
 */
namespace Alvezo.Codecs
{

    public static class H264SpsDecoder
    {   


        /// <summary>
        /// Returns a filled H264SpsData. It throws IndexOutOfRangeException for empty input, and
        /// InvalidOperationException when the header byte is not an SPS or a count field is out of
        /// range. Input may begin with a start code or directly with the header byte.
        /// </summary>
        public static H264SpsData Parse(ReadOnlyMemory<byte> sps_nal)
        {

            var spsSpan = sps_nal.Span;
            if (spsSpan.Length == 0)
            {
                throw new IndexOutOfRangeException();
            }

            // The constructor leaves Valid false when the header byte after any start code does
            // not map to H264.NUT.SPS; otherwise reads start right after that header byte.
            var reader = new H26xBitstream(sps_nal.Span, H264.NUT.SPS);
            if (!reader.Valid)
            {   
                throw new InvalidOperationException();
            }


            var sps = new H264SpsData();

            // profile_idc is the first 8 bits after the header and gates the profile block below,
            // so it must be read before anything else.
            sps.profile_idc = reader.GetBits(8);

            sps.constraint_set0_flag = reader.b();
            sps.constraint_set1_flag = reader.b();
            sps.constraint_set2_flag = reader.b();
            sps.constraint_set3_flag = reader.b();
            sps.constraint_set4_flag = reader.b();
            sps.constraint_set5_flag = reader.b();
            sps.constraint_set6_flag = reader.b();
            sps.constraint_set7_flag = reader.b();
            sps.level_idc = reader.GetBits(8);

            // seq_parameter_set_data

            sps.seq_parameter_set_id = reader.ue();
            // Only these profile_idc values carry chroma format, bit depth and scaling matrix
            // fields. For any other profile the reader goes straight to log2_max_frame_num_minus4,
            // and these fields keep whatever H264SpsData holds by default.
            if (
                sps.profile_idc == 44 || sps.profile_idc == 83 ||
                sps.profile_idc == 86 || sps.profile_idc == 100 ||
                sps.profile_idc == 110 || sps.profile_idc == 118 ||
                sps.profile_idc == 122 || sps.profile_idc == 128 ||
                sps.profile_idc == 134 || sps.profile_idc == 138 ||
                sps.profile_idc == 139 || sps.profile_idc == 244
                )
            {
                sps.chroma_format_idc = reader.ue();
                if (sps.chroma_format_idc == 3)
                {
                    // separate_colour_plane_flag exists only for chroma_format_idc 3; otherwise no
                    // bit is consumed.
                    sps.separate_colour_plane_flag = reader.b();
                }
                sps.bit_depth_luma_minus8 = reader.ue();
                sps.bit_depth_chroma_minus8 = reader.ue();
                sps.qpprime_y_zero_transform_bypass_flag = reader.b();
                sps.seq_scaling_matrix_present_flag = reader.b();
                if (sps.seq_scaling_matrix_present_flag)
                {
                    // Chroma format 3 signals 12 scaling lists and other formats 8. The first 6
                    // are 16-entry lists and the rest 64-entry, so i = 7 reads 64 values.
                    int size = (sps.chroma_format_idc == 3) ? 12 : 8;
                    for (int i = 0; i < size; i++)
                    {
                        // A clear flag means list i is not sent, and sps.scaling_lists[i] is left
                        // untouched.
                        bool flag = reader.b();
                        if (flag)
                        {
                            int listSize = (i < 6) ? 16 : 64;
                            sps.scaling_lists[i] = ReadScalingList(reader, listSize);
                        }
                    }
                }
            }

            // frame_num

            sps.log2_max_frame_num_minus4 = reader.ue();

            // Type 0 reads one extra field and type 1 reads the cycle data; any other type, such
            // as 2, reads nothing here.
            sps.pic_order_cnt_type = reader.ue();
            if (sps.pic_order_cnt_type == 0)
            {
                sps.log2_max_pic_order_cnt_lsb_minus4 = reader.ue();
            }
            else if (sps.pic_order_cnt_type == 1)
            {
                sps.delta_pic_order_always_zero_flag = reader.b();
                sps.offset_for_non_ref_pic = reader.se();
                sps.offset_for_top_to_bottom_field = reader.se();
                sps.num_ref_frames_in_pic_order_cnt_cycle = reader.ue();
                // Rejecting counts outside 0..255 before allocating keeps a corrupt ue value from
                // sizing a huge or negative array.
                if (sps.num_ref_frames_in_pic_order_cnt_cycle < 0 || sps.num_ref_frames_in_pic_order_cnt_cycle > 255)
                {
                    throw new InvalidOperationException();
                }

                sps.offset_for_ref_frame = new int[sps.num_ref_frames_in_pic_order_cnt_cycle];
                for (int i = 0; i < sps.num_ref_frames_in_pic_order_cnt_cycle; i++)
                {
                    sps.offset_for_ref_frame[i] = reader.se();
                }
            }

            sps.max_num_ref_frames = reader.ue();
            sps.gaps_in_frame_num_value_allowed_flag = reader.b();

            sps.frame_width_in_mbs_minus1 = reader.ue();
            sps.frame_height_in_map_units_minus1 = reader.ue();
            sps.frame_mbs_only_flag = reader.b();

            // mb_adaptive_frame_field_flag is present only when frame_mbs_only_flag is clear.
            if (!sps.frame_mbs_only_flag)
            {
                sps.mb_adaptive_frame_field_flag = reader.b();
            }

            sps.direct_8x8_inference_flag = reader.b();
            sps.frame_cropping_flag = reader.b();
            // The four crop offsets are present only with the cropping flag; without it they are
            // not assigned.
            if (sps.frame_cropping_flag)
            {
                sps.frame_crop_left_offset = reader.ue();
                sps.frame_crop_right_offset = reader.ue();
                sps.frame_crop_top_offset = reader.ue();
                sps.frame_crop_bottom_offset = reader.ue();
            }

            sps.vui_parameters_present_flag = reader.b();

            // sps.vui is assigned only when the flag is set, so consumers should check
            // vui_parameters_present_flag before using it.
            if (sps.vui_parameters_present_flag)
            {
                sps.vui = ReadVuiParameters(reader);
            }

            // Trailing bits after the VUI, including the stop bit, are neither read nor checked.
            return sps;
        }

        /// <summary>
        /// Decodes one delta-coded scaling list of size entries. Each value is the previous one
        /// plus a signed delta, wrapped to 0..255. Once a delta yields 0, no more deltas are read
        /// and the last value repeats to the end. For example, deltas 2 then -20 give 10 and then
        /// (10 - 20 + 256) % 256 = 246. A 0 on the very first entry (delta -8 from the start value
        /// 8) sets use_default_scaling_matrix and fills every entry with 8.
        /// </summary>
        private static ScalingList ReadScalingList(H26xBitstream reader, int size)
        {
            var list = new ScalingList();
            list.scaling_factors = new int[size];
            list.use_default_scaling_matrix = false;

            // Both start at 8, so the first delta is applied to 8.
            int lastScale = 8;
            int nextScale = 8;

            for (int i = 0; i < size; i++)
            {
                if (nextScale != 0)
                {
                    int deltaScale = reader.se();
                    nextScale = (lastScale + deltaScale + 256) % 256;
                    if (i == 0 && nextScale == 0)
                    {
                        list.use_default_scaling_matrix = true;
                    }
                }

                // A next value of zero means repeat the last value, so 0 itself is never stored in
                // the list.
                list.scaling_factors[i] = (nextScale == 0) ? lastScale : nextScale;
                lastScale = list.scaling_factors[i];
            }
            return list;
        }

        /// <summary>
        /// Reads the VUI parameters in stream order. Each optional group is read only when its
        /// present flag is set, and the fields of absent groups are not assigned.
        /// </summary>
        private static VuiParameters ReadVuiParameters(H26xBitstream reader)
        {
            var vui = new VuiParameters();

            vui.aspect_ratio_info_present_flag = reader.b();
            if (vui.aspect_ratio_info_present_flag)
            {
                vui.aspect_ratio_idc = reader.GetBits(8);
                // aspect_ratio_idc 255 is followed by an explicit 16-bit sample aspect width and
                // height; any other value has no extra fields.
                if (vui.aspect_ratio_idc == 255)
                {
                    vui.sar_width = reader.GetBits(16);
                    vui.sar_height = reader.GetBits(16);
                }
            }

            vui.overscan_info_present_flag = reader.b();
            if (vui.overscan_info_present_flag)
            {
                vui.overscan_appropriate_flag = reader.b();
            }

            vui.video_signal_type_present_flag = reader.b();
            if (vui.video_signal_type_present_flag)
            {
                vui.video_format = reader.GetBits(3);
                vui.video_full_range_flag = reader.b();
                vui.colour_description_present_flag = reader.b();
                if (vui.colour_description_present_flag)
                {
                    vui.colour_primaries = reader.GetBits(8);
                    vui.transfer_characteristics = reader.GetBits(8);
                    vui.matrix_coefficients = reader.GetBits(8);
                }
            }

            vui.chroma_loc_info_present_flag = reader.b();
            if (vui.chroma_loc_info_present_flag)
            {
                vui.chroma_sample_loc_type_top_field = reader.ue();
                vui.chroma_sample_loc_type_bottom_field = reader.ue();

            }

            vui.timing_info_present_flag = reader.b();
            if (vui.timing_info_present_flag)
            {
                // GetBits returns int, so a 32-bit field with its top bit set comes back negative;
                // the uint cast restores the original bit pattern.
                vui.num_units_in_tick = (uint)reader.GetBits(32);
                vui.time_scale = (uint)reader.GetBits(32);
                vui.fixed_frame_rate_flag = reader.b();
            }


            vui.nal_hrd_parameters_present_flag = reader.b();
            if (vui.nal_hrd_parameters_present_flag)
            {
                vui.nal_hrd = ReadHrdParameters(reader);
            }

            vui.vcl_hrd_parameters_present_flag = reader.b();
            if (vui.vcl_hrd_parameters_present_flag)
            {
                vui.vcl_hrd = ReadHrdParameters(reader);
            }

            // low_delay_hrd_flag is present only if at least one HRD block was read.
            if (vui.nal_hrd_parameters_present_flag || vui.vcl_hrd_parameters_present_flag)
            {
                vui.low_delay_hrd_flag = reader.b();
            }

            vui.pic_struct_present_flag = reader.b();
            vui.bitstream_restriction_flag = reader.b();
            // With the flag clear, all six restriction fields are skipped.
            if (vui.bitstream_restriction_flag)
            {
                vui.motion_vectors_over_pic_boundaries_flag = reader.b();
                vui.max_bytes_per_pic_denom = reader.ue();
                vui.max_bits_per_mb_denom = reader.ue();
                vui.log2_max_mv_length_horizontal = reader.ue();
                vui.log2_max_mv_length_vertical = reader.ue();
                vui.num_reorder_frames = reader.ue();
                vui.max_dec_frame_buffering = reader.ue();

            }


            return vui;
        }

        /// <summary>
        /// Reads an HRD block: a CPB count, two 4-bit scales, one entry per CPB, then four 5-bit
        /// length fields.
        /// </summary>
        private static HrdParameters ReadHrdParameters(H26xBitstream reader)
        {
            var hrd = new HrdParameters();

            hrd.cpb_cnt_minus1 = reader.ue();
            // Limiting cpb_cnt_minus1 to 0..31 caps the loop below at 32 entries.
            if (hrd.cpb_cnt_minus1 < 0 || hrd.cpb_cnt_minus1 > 31)
            {
                throw new InvalidOperationException();
            }
            hrd.bit_rate_scale = reader.GetBits(4);
            hrd.cpb_size_scale = reader.GetBits(4);
            hrd.cpb = new List<HrdCpb>();
            // The bound is inclusive because the field stores the count minus one, so a value of 0
            // reads one entry.
            for (int i = 0; i <= hrd.cpb_cnt_minus1; i++)
            {
                // C# evaluates object initializers in order, so the two ue values and the flag are
                // read in stream order.
                hrd.cpb.Add(new HrdCpb
                {
                    bit_rate_value_minus1 = reader.ue(),
                    cpb_size_value_minus1 = reader.ue(),
                    cbr_flag = reader.b()
                });
            }

            hrd.initial_cpb_removal_delay_length_minus1 = reader.GetBits(5);
            hrd.cpb_removal_delay_length_minus1 = reader.GetBits(5);
            hrd.dpbTrace_delay_length_minus1 = reader.GetBits(5);
            hrd.time_offset_length = reader.GetBits(5);
            return hrd;
        }
    }
}
