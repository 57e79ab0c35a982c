/*
 * Serializes an H264SpsData back into SPS NAL unit bytes, using the bit-level writer it inherits
 * from H26xBitWriter. Encode writes a fixed header byte, then each syntax element in the same
 * order and under the same conditions that Parse reads them. It hands HRD blocks to
 * WriteHrdParameters and finishes with a stop bit and zero padding through Align. The base writer
 * inserts emulation prevention bytes as each byte completes. The buffer and bit position are
 * instance state that Encode never resets, so a second Encode on the same instance returns both
 * encodings concatenated.
 */
namespace Alvezo.Codecs
{
    public class H264SpsEncoder : H26xBitWriter
    {
        /// <summary>
        /// Returns the encoded bytes, header byte included and with no start code. Callers must
        /// supply sps.vui when vui_parameters_present_flag is set, and the matching HRD objects
        /// when their present flags are set, since these are used without null checks. Values wider
        /// than their field lose their high bits: a video_format of 9 (binary 1001) is written as 1
        /// in 3 bits.
        /// </summary>
        public byte[] Encode(H264SpsData sps)
        {
            // The output starts with this fixed header byte and no start code. H26xBitstream's
            // SkipPrefix acts only on a leading zero byte, so Parse takes this byte first and
            // checks it as the NAL type.
            WriteByte(0b01100111, "0x67");
            WriteByte((byte)sps.profile_idc, "(byte)sps.profile_idc");
            WriteBit(sps.constraint_set0_flag);
            WriteBit(sps.constraint_set1_flag);
            WriteBit(sps.constraint_set2_flag);
            WriteBit(sps.constraint_set3_flag);
            WriteBit(sps.constraint_set4_flag);
            WriteBit(sps.constraint_set5_flag);
            WriteBit(sps.constraint_set6_flag);
            WriteBit(sps.constraint_set7_flag);
            // level_idc goes through WriteBits rather than WriteByte; both emit 8 bits most
            // significant first, so the stream is the same.
            WriteBits((byte)sps.level_idc, 8, "(byte)sps.level_idc");

            // seq_parameter_set_data

            WriteUe(sps.seq_parameter_set_id, "sps.seq_parameter_set_id");
            // This profile list must stay identical to the one in H264SpsDecoder.Parse. Otherwise
            // the decoder would read chroma and bit-depth fields that were never written, or skip
            // ones that were.
            if (
                sps.profile_idc == 44 || sps.profile_idc == 83 ||
                sps.profile_idc == 86 || sps.profile_idc == 100 ||
                sps.profile_idc == 110 || sps.profile_idc == 118 ||
                sps.profile_idc == 122 || sps.profile_idc == 128 ||
                sps.profile_idc == 134 || sps.profile_idc == 138 ||
                sps.profile_idc == 139 || sps.profile_idc == 244
                )
            {
                WriteUe(sps.chroma_format_idc, "sps.chroma_format_idc");
                if (sps.chroma_format_idc == 3)
                {
                    WriteBit(sps.separate_colour_plane_flag, "sps.separate_colour_plane_flag");
                }

                WriteUe(sps.bit_depth_luma_minus8, "sps.bit_depth_luma_minus8");
                WriteUe(sps.bit_depth_chroma_minus8, "sps.bit_depth_chroma_minus8");
                WriteBit(sps.qpprime_y_zero_transform_bypass_flag, "sps.qpprime_y_zero_transform_bypass_flag");
                WriteBit(sps.seq_scaling_matrix_present_flag, "sps.seq_scaling_matrix_present_flag");
                if (sps.seq_scaling_matrix_present_flag)
                {
                    throw new NotImplementedException("Scaling matrices not implemented");
                }
            }

            // frame_num

            WriteUe(sps.log2_max_frame_num_minus4, "sps.log2_max_frame_num_minus4");

            WriteUe(sps.pic_order_cnt_type, "sps.pic_order_cnt_type");
            // As in Parse, type 0 writes one field, type 1 writes the cycle data, and other types
            // write nothing here.
            if (sps.pic_order_cnt_type == 0)
            {
                WriteUe(sps.log2_max_pic_order_cnt_lsb_minus4, "sps.log2_max_pic_order_cnt_lsb_minus4");
            }
            else if (sps.pic_order_cnt_type == 1)
            {
                WriteBit(sps.delta_pic_order_always_zero_flag, "sps.delta_pic_order_always_zero_flag");
                WriteSe(sps.offset_for_non_ref_pic, "sps.offset_for_non_ref_pic");
                WriteSe(sps.offset_for_top_to_bottom_field, "sps.offset_for_top_to_bottom_field");
                // The count written here tells the decoder how many se values follow, so the loop
                // below must emit exactly that many.
                WriteUe(sps.num_ref_frames_in_pic_order_cnt_cycle, "sps.num_ref_frames_in_pic_order_cnt_cycle");
                for (int i = 0; i < sps.num_ref_frames_in_pic_order_cnt_cycle; i++)
                {
                    WriteSe(0);
                }
            }

            WriteUe(sps.max_num_ref_frames, "sps.max_num_ref_frames");
            WriteBit(sps.gaps_in_frame_num_value_allowed_flag, "sps.gaps_in_frame_num_value_allowed_flag");

            WriteUe(sps.frame_width_in_mbs_minus1, "sps.frame_width_in_mbs_minus1");
            WriteUe(sps.frame_height_in_map_units_minus1, "sps.frame_height_in_map_units_minus1");
            WriteBit(sps.frame_mbs_only_flag, "sps.frame_mbs_only_flag");

            // Written only when frame_mbs_only_flag is clear, matching the decoder's condition.
            if (!sps.frame_mbs_only_flag)
            {
                WriteBit(sps.mb_adaptive_frame_field_flag, "sps.mb_adaptive_frame_field_flag");
            }

            WriteBit(sps.direct_8x8_inference_flag, "sps.direct_8x8_inference_flag");
            WriteBit(sps.frame_cropping_flag, "sps.frame_cropping_flag");
            if (sps.frame_cropping_flag)
            {
                WriteUe(sps.frame_crop_left_offset, "sps.frame_crop_left_offset");
                WriteUe(sps.frame_crop_right_offset, "sps.frame_crop_right_offset");
                WriteUe(sps.frame_crop_top_offset, "sps.frame_crop_top_offset");
                WriteUe(sps.frame_crop_bottom_offset, "sps.frame_crop_bottom_offset");
            }

            WriteBit(sps.vui_parameters_present_flag, "sps.vui_parameters_present_flag");

            if (sps.vui_parameters_present_flag)
            {
                WriteBit(sps.vui.aspect_ratio_info_present_flag, "sps.vui.aspect_ratio_info_present_flag");
                if (sps.vui.aspect_ratio_info_present_flag)
                {
                    // Casting to byte keeps the low 8 bits, so aspect_ratio_idc must already be in
                    // 0..255 to round-trip.
                    WriteBits((byte)sps.vui.aspect_ratio_idc, 8, "(byte)sps.vui.aspect_ratio_idc");
                    if (sps.vui.aspect_ratio_idc == 255)
                    {
                        // WriteUShort writes the value big-endian as 16 bits, the width
                        // GetBits(16) reads back; the bits need not be byte-aligned.
                        WriteUShort((ushort)sps.vui.sar_width, "(ushort)sps.vui.sar_width");
                        WriteUShort((ushort)sps.vui.sar_height, "(ushort)sps.vui.sar_height");
                    }
                }

                WriteBit(sps.vui.overscan_info_present_flag, "sps.vui.overscan_info_present_flag");
                if (sps.vui.overscan_info_present_flag)
                {
                    WriteBit(sps.vui.overscan_appropriate_flag, "sps.vui.overscan_appropriate_flag");
                }

                WriteBit(sps.vui.video_signal_type_present_flag, "sps.vui.video_signal_type_present_flag");
                if (sps.vui.video_signal_type_present_flag)
                {
                    // PutBits uses only the low count bits, so only 3 bits of video_format reach
                    // the stream.
                    WriteBits(sps.vui.video_format, 3, "sps.vui.video_format"); 
                    WriteBit(sps.vui.video_full_range_flag, "sps.vui.video_full_range_flag");
                    WriteBit(sps.vui.colour_description_present_flag, "sps.vui.colour_description_present_flag");
                    if (sps.vui.colour_description_present_flag)
                    {
                        // WriteByte emits 8 bits at the current bit position; nothing in this
                        // block is byte-aligned.
                        WriteByte((byte)sps.vui.colour_primaries, "(byte)sps.vui.colour_primaries");
                        WriteByte((byte)sps.vui.transfer_characteristics, "(byte)sps.vui.transfer_characteristics");
                        WriteByte((byte)sps.vui.matrix_coefficients, "(byte)sps.vui.matrix_coefficients");
                    }
                }

                WriteBit(sps.vui.chroma_loc_info_present_flag, "sps.vui.chroma_loc_info_present_flag");
                if (sps.vui.chroma_loc_info_present_flag)
                {                     
                    WriteUe(sps.vui.chroma_sample_loc_type_top_field, "sps.vui.chroma_sample_loc_type_top_field");
                    WriteUe(sps.vui.chroma_sample_loc_type_bottom_field, "sps.vui.chroma_sample_loc_type_bottom_field");

                }

                WriteBit(sps.vui.timing_info_present_flag, "sps.vui.timing_info_present_flag");
                if (sps.vui.timing_info_present_flag)
                {
                   // Written as 32-bit big-endian values, which the decoder reads with GetBits(32)
                   // and casts back to uint.
                   WriteUint(sps.vui.num_units_in_tick, "sps.vui.num_units_in_tick");
                   WriteUint(sps.vui.time_scale, "sps.vui.time_scale");
                   WriteBit(sps.vui.fixed_frame_rate_flag, "sps.vui.fixed_frame_rate_flag");
                }

                WriteBit(sps.vui.nal_hrd_parameters_present_flag, "sps.vui.nal_hrd_parameters_present_flag");
                if (sps.vui.nal_hrd_parameters_present_flag)
                {
                    WriteHrdParameters(sps.vui.nal_hrd);
                }

                WriteBit(sps.vui.vcl_hrd_parameters_present_flag, "sps.vui.vcl_hrd_parameters_present_flag");
                if (sps.vui.vcl_hrd_parameters_present_flag)
                {
                    WriteHrdParameters(sps.vui.vcl_hrd);
                }

                // Same rule as the decoder: low_delay_hrd_flag is written only when at least one
                // HRD block was written.
                if (sps.vui.nal_hrd_parameters_present_flag || sps.vui.vcl_hrd_parameters_present_flag)
                {
                    WriteBit(sps.vui.low_delay_hrd_flag, "sps.vui.low_delay_hrd_flag");
                }

                WriteBit(sps.vui.pic_struct_present_flag, "sps.vui.pic_struct_present_flag");
                WriteBit(sps.vui.bitstream_restriction_flag, "sps.vui.bitstream_restriction_flag");
                if (sps.vui.bitstream_restriction_flag)
                {
                    WriteBit(sps.vui.motion_vectors_over_pic_boundaries_flag, "sps.vui.motion_vectors_over_pic_boundaries_flag");
                    WriteUe(sps.vui.max_bytes_per_pic_denom, "sps.vui.max_bytes_per_pic_denom");
                    WriteUe(sps.vui.max_bits_per_mb_denom, "sps.vui.max_bits_per_mb_denom");
                    WriteUe(sps.vui.log2_max_mv_length_horizontal, "sps.vui.log2_max_mv_length_horizontal");
                    WriteUe(sps.vui.log2_max_mv_length_vertical, "sps.vui.log2_max_mv_length_vertical");
                    WriteUe(sps.vui.num_reorder_frames, "sps.vui.num_reorder_frames");
                    WriteUe(sps.vui.max_dec_frame_buffering, "sps.vui.max_dec_frame_buffering");
                
                }
            }

            // This 1 bit is the RBSP stop bit. Align then pads with zero bits to the byte
            // boundary: if the stop bit lands as the third bit of a byte, _bitPosition is 4 and
            // Align adds 5 zeros.
            WriteBit(true);

            // align to byte boundary

            return Align();
        }

        /// <summary>
        /// Writes one HRD block in the order ReadHrdParameters reads it. The entries come from
        /// hrd.cpb while the count comes from cpb_cnt_minus1, so the list must hold exactly
        /// cpb_cnt_minus1 + 1 entries for the decoder to read the block back.
        /// </summary>
        private void WriteHrdParameters(HrdParameters hrd)
        {
            WriteUe(hrd.cpb_cnt_minus1, "hrd.cpb_cnt_minus1");
            WriteBits(hrd.bit_rate_scale, 4, "hrd.bit_rate_scale");
            WriteBits(hrd.cpb_size_scale, 4, "hrd.cpb_size_scale");

            foreach (var cpb in hrd.cpb)
            {
                WriteUe(cpb.bit_rate_value_minus1, "cpb.bit_rate_value_minus1");
                WriteUe(cpb.cpb_size_value_minus1, "cpb.cpb_size_value_minus1");
                WriteBit(cpb.cbr_flag, "cpb.cbr_flag");
            }

            // Each length field is 5 bits, and only the low 5 bits of the stored value are
            // written.
            WriteBits(hrd.initial_cpb_removal_delay_length_minus1, 5, "hrd.initial_cpb_removal_delay_length_minus1");
            WriteBits(hrd.cpb_removal_delay_length_minus1, 5, "hrd.cpb_removal_delay_length_minus1");
            WriteBits(hrd.dpbTrace_delay_length_minus1, 5, "hrd.dpbTrace_delay_length_minus1");
            WriteBits(hrd.time_offset_length, 5, "hrd.time_offset_length");
        }
    }
}
