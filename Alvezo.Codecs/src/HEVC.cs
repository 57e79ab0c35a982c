/*
 * Parses H.265 parameter sets (VPS, SPS, PPS), their profile/tier/level and VUI blocks, and the
 * first flag of a slice segment from a NAL payload into public fields. Each top-level Parse builds
 * an H26xBitstream over the bytes for the expected unit type and reads syntax elements in
 * bitstream order with u, b, ue and se. Nested parsers (profile_tier_level, VUI, scaling lists)
 * are handed that same reader, so they continue exactly where the caller stopped. Elements that
 * are not kept are still read or skipped so that later fields line up. Parsers return false on a
 * failed bound check or when too little remains, leaving fields read so far in place.
 */
using System;

namespace Alvezo.Codecs;

public class HEVC
{
	/// <summary>
	/// The nested Sequence_parameter_set declares its own constants with the same values, and its
	/// Parse uses those.
	/// </summary>
	public const int MAX_SHORT_TERM_REF_PIC_SET = 65;
	public const int MAX_LONG_TERM_REF_PIC_SET = 33;

	/// <summary>
	/// Numeric values are the codes stored in Vui_parameters.colour_primaries; the VUI parser
	/// writes UNSPECIFIED (2) when no colour description is coded.
	/// </summary>
	public enum ColourPrimaries
	{
		RESERVED0 = 0,
		BT709 = 1,
		UNSPECIFIED = 2,
		RESERVED3 = 3,
		BT470M = 4,
		BT470BG = 5,
		BT601_525 = 6,
		SMTPE_240M = 7,
		GENERIC_FILM = 8,
		BT2020 = 9,
		SMPTE_ST_428 = 10,
	}

	/// <summary>
	/// Values are the codes held in Vui_parameters.transfer_characteristics, with UNSPECIFIED (2)
	/// written as the default.
	/// </summary>
	public enum TransferCharacteristics
	{
		RESERVED0 = 0,
		BT709 = 1,
		UNSPECIFIED = 2,
		RESERVED3 = 3,
		BT470M = 4,
		BT470BG = 5,
		BT601_525 = 6,
		SMTPE_240M = 7,
		LINEAR = 8,
		LOG = 9,
		LOG_SQRT = 10,
		IEC61966_2_4 = 11,
		BT1361 = 12,
		IEC61966_2_1 = 13,
		BT2020_V14 = 14,
		BT2020_V15 = 15,
		SMPTE_ST_2084 = 16,
		SMPTE_ST_428 = 17,
		ARIB_STD_B67 = 18,
	}

	/// <summary>
	/// Values are the codes held in Vui_parameters.matrix_coeffs, with UNSPECIFIED (2) written as
	/// the default.
	/// </summary>
	public enum MatrixCeffs
	{
		IDENTITY = 0,
		BT709 = 1,
		UNSPECIFIED = 2,
		RESERVED = 3,
		FCC = 4,
		BT470BG = 5,
		BT601_525 = 6,
		SMTPE_240M = 7,
		YCGCO = 8,

		BT2020_NCL = 9,

		BT2020_CL = 10,
	}

	#region VPS
	public class Video_parameter_set
	{
		/// <summary>
		/// Per-sub-layer decoder buffering values, indexed by sub-layer number.
		/// </summary>
		public struct Vps_max
		{
			public int dec_pic_buffering_minus1;
			public int num_reorder_pics;
			public int max_latency_increase_plus1;
		};

		public int video_parameter_set_id;
		public bool base_layer_internal_flag;
		public bool base_layer_available_flag;
		public int max_layers_minus1;
		public int max_sub_layers_minus1;
		public bool temporal_id_nesting_flag;
		public int reserved_0xffff_16bits;
		public bool sub_layer_ordering_info_present_flag;
		public int max_layer_id;
		public int num_layer_set_minus1;
		public bool timing_info_present_flag;
		public int num_units_in_tick;
		public int time_scale;
		public bool poc_proportional_to_timing_flag;
		public int num_ticks_poc_diff_one_minus1;
		public int num_hrd_parameters;

		public Profile_tier_level profile_tier_level = new Profile_tier_level();
		/// <summary>
		/// Nine entries cover every index the loop can reach, since max_sub_layers_minus1 comes
		/// from u(3) and is at most 7.
		/// </summary>
		public Vps_max[] vps_max = new Vps_max[9];
		/// <summary>
		/// Indexed [layer set, layer id]; the guard in Parse keeps both indices below 16 before any
		/// write.
		/// </summary>
		public bool[,] layer_id_included_flag = new bool[16, 16];

		/// <summary>
		/// Fields are overwritten in place, so on a reused object anything in a branch that is not
		/// taken keeps its earlier value.
		/// </summary>
		public bool Parse(ReadOnlySpan<byte> vps)
		{
			var reader = new H26xBitstream(vps, H265.NUT.VPS);
			if (reader.Remain == 0)
				return false;
			video_parameter_set_id = reader.u(4);
			base_layer_internal_flag = reader.b();
			base_layer_available_flag = reader.b();
			max_layers_minus1 = reader.u(6);
			max_sub_layers_minus1 = reader.u(3);
			temporal_id_nesting_flag = reader.b();
			reserved_0xffff_16bits = reader.u(16);

			// profile_present is true here, so the general profile block is read before the level
			// and sub-layer parts.
			if (!profile_tier_level.Parse(reader, true, max_sub_layers_minus1))
				return false;

			sub_layer_ordering_info_present_flag = reader.b();
			// Without per-sub-layer info the loop starts at the last index and runs once; for
			// example, max_sub_layers_minus1 = 2 fills only vps_max[2] and leaves entries 0 and 1
			// untouched.
			for (int c = sub_layer_ordering_info_present_flag ? 0 : max_sub_layers_minus1; c <= max_sub_layers_minus1; c++)
			{
				vps_max[c].dec_pic_buffering_minus1 = reader.ue();
				vps_max[c].num_reorder_pics = reader.ue();
				vps_max[c].max_latency_increase_plus1 = reader.ue();
			}
			max_layer_id = reader.u(6);
			num_layer_set_minus1 = reader.ue();
			// Both counts come straight from the stream (ue is unbounded, u(6) reaches 63), so
			// they are checked against the 16x16 array first; max_layer_id = 20, for example,
			// returns false.
			if (num_layer_set_minus1 >= layer_id_included_flag.GetLength(0) || max_layer_id >= layer_id_included_flag.GetLength(1))
				return false;

			// Row 0 is never read, so layer_id_included_flag[0, *] keeps its prior contents.
			for (int r = 1; r <= num_layer_set_minus1; r++)
				for (int l = 0; l <= max_layer_id; l++)
					layer_id_included_flag[r, l] = reader.b();

			timing_info_present_flag = reader.b();
			if (timing_info_present_flag)
			{
				num_units_in_tick = reader.u(32);
				time_scale = reader.u(32);
				poc_proportional_to_timing_flag = reader.b();
				if (poc_proportional_to_timing_flag)
					num_ticks_poc_diff_one_minus1 = reader.ue();
				// Only the count is kept; nothing after it is read before returning true.
				num_hrd_parameters = reader.ue();
			}

			return true;
		}
	}
	#endregion

	#region PPS
	public class Picture_parameter_set
	{
		public int pic_parameter_set_id;
		public int seq_parameter_set_id;
		public bool dependent_slice_segments_enabled_flag;
		public bool output_flag_present_flag;
		public int num_extra_slice_header_bits;
		public bool sign_data_hiding_enabled_flag;
		public bool cabac_init_present_flag;
		public int num_ref_idx_l0_default_active_minus1;
		public int num_ref_idx_l1_default_active_minus1;
		public int init_qp_minus26;
		public bool constrained_intra_pred_flag;
		public bool transform_skip_enabled_flag;
		public bool cu_qp_delta_enabled_flag;
		public int diff_cu_qp_delta_depth;
		public int cb_qp_offset;
		public int cr_qp_offset;
		public bool pic_slice_level_chroma_qp_offsets_present_flag;
		public bool weighted_pred_flag;
		public bool weighted_bipred_flag;
		public bool transquant_bypass_enable_flag;
		public bool tiles_enabled_flag;
		public bool entropy_coding_sync_enabled_flag;
		public int num_tile_columns_minus1;
		public int num_tile_rows_minus1;
		public bool uniform_spacing_flag;
		public bool loop_filter_across_tiles_enabled_flag;
		public bool loop_filter_across_slices_enabled_flag;
		public bool deblocking_filter_control_present_flag;
		public bool deblocking_filter_override_enabled_flag;
		public bool deblocking_filter_disabled_flag;
		public int beta_offset_div2;
		public int tc_offset_div2;
		public bool scaling_list_data_present_flag;
		public bool lists_modification_present_flag;
		public int log2_parallel_merge_level_minus2;
		public bool slice_header_extension_present_flag;
		public bool extension_present_flag;
		public bool range_extension_flag;
		public bool multilayer_extension_flag;
		public bool pps_3d_extension_flag;
		public int extension_5bits;

		/// <summary>
		/// Ids are checked as soon as they are read, so an out-of-range id stops parsing before any
		/// later field changes.
		/// </summary>
		public bool Parse(ReadOnlySpan<byte> data)
		{
			var reader = new H26xBitstream(data, H265.NUT.PPS);
			if (reader.Remain < 1)
				return false;
			// 63 and 15 are the same limits listed in MAX_ID for PPS and SPS ids.
			pic_parameter_set_id = reader.ue(); if (pic_parameter_set_id > 63 || reader.Remain < 1) return false;
			seq_parameter_set_id = reader.ue(); if (seq_parameter_set_id > 15) return false;
			dependent_slice_segments_enabled_flag = reader.b();
			output_flag_present_flag = reader.b();
			num_extra_slice_header_bits = reader.u(3);
			sign_data_hiding_enabled_flag = reader.b();
			cabac_init_present_flag = reader.b();
			num_ref_idx_l0_default_active_minus1 = reader.ue();
			num_ref_idx_l1_default_active_minus1 = reader.ue();
			init_qp_minus26 = reader.se();
			constrained_intra_pred_flag = reader.b();
			transform_skip_enabled_flag = reader.b();
			cu_qp_delta_enabled_flag = reader.b();
			if (cu_qp_delta_enabled_flag)
				diff_cu_qp_delta_depth = reader.ue();

			// Guards the run of se reads that follows against an already exhausted reader.
			if (reader.Remain < 1) return false;

			cb_qp_offset = reader.se();
			cr_qp_offset = reader.se();
			pic_slice_level_chroma_qp_offsets_present_flag = reader.b();
			weighted_pred_flag = reader.b();
			weighted_bipred_flag = reader.b();
			transquant_bypass_enable_flag = reader.b();
			tiles_enabled_flag = reader.b();
			entropy_coding_sync_enabled_flag = reader.b();
			if (tiles_enabled_flag)
			{
				num_tile_columns_minus1 = reader.ue();
				num_tile_rows_minus1 = reader.ue();
				uniform_spacing_flag = reader.b();
				if (!uniform_spacing_flag)
				{
					// Every ue codeword takes at least one bit, so this requires one bit per
					// explicit column width and row height plus one for the flag after them.
					if (reader.Remain < (num_tile_columns_minus1 + num_tile_rows_minus1 + 1))
						return false;

					// The explicit widths and heights are read only to advance the reader; with
					// num_tile_columns_minus1 = 2 two values are consumed and dropped.
					for (int c = 0; c < num_tile_columns_minus1; c++)
						reader.ue();
					for (int r = 0; r < num_tile_rows_minus1; r++)
						reader.ue();
				}
				loop_filter_across_tiles_enabled_flag = reader.b();
			}
			loop_filter_across_slices_enabled_flag = reader.b();
			deblocking_filter_control_present_flag = reader.b();
			if (deblocking_filter_control_present_flag)
			{
				deblocking_filter_override_enabled_flag = reader.b();
				deblocking_filter_disabled_flag = reader.b();
				if (!deblocking_filter_disabled_flag)
				{
					beta_offset_div2 = reader.se();
					tc_offset_div2 = reader.se();
				}
			}
			scaling_list_data_present_flag = reader.b();
			// The scaling list is consumed only to keep later fields aligned; no coefficient is
			// stored.
			if (scaling_list_data_present_flag && !hevc_parse_scaling_list_rbsp(reader))
				return false;

			lists_modification_present_flag = reader.b();
			log2_parallel_merge_level_minus2 = reader.ue();
			slice_header_extension_present_flag = reader.b();

			if (reader.Remain < 1)
				return false;

			extension_present_flag = reader.b();
			if (extension_present_flag)
			{
				range_extension_flag = reader.b();
				multilayer_extension_flag = reader.b();
				pps_3d_extension_flag = reader.b();
				// extension_5bits needs five more; without them the whole parse fails rather than
				// storing a partial value.
				if (reader.Remain < 5)
					return false;
				extension_5bits = reader.u(5);
			}
			return true;
		}
	}
	#endregion

	#region SPS

	public class Sequence_parameter_set
	{
		public struct Sps_max
		{
			public int dec_pic_buffering_minus1;
			public int num_reorder_pics;
			public int max_latency_increase_plus1;
		};

		/// <summary>
		/// Only the delta count is kept; the next set's inter-prediction loop needs it to know how
		/// many entries to read.
		/// </summary>
		public struct short_term_ref_pic_set_t
		{
			public int num_delta_pocs;
		};

		public const int MAX_SHORT_TERM_REF_PIC_SET = 65;
		public const int MAX_LONG_TERM_REF_PIC_SET = 33;

		public int video_parameter_set_id;
		public int max_sub_layers_minus1;
		public bool temporal_id_nesting_flag;
		public int seq_parameter_set_id;
		public int chroma_format_idc;
		public bool separate_colour_plane_flag;
		public int pic_width_in_luma_samples;
		public int pic_height_in_luma_samples;
		public bool conformance_window_flag;
		public int left_offset;
		public int right_offset;
		public int top_offset;
		public int bottom_offset;
		public int bit_depth_luma_minus8;
		public int bit_depth_chroma_minus8;
		public int log2_max_pic_order_cnt_lsb_minus4;
		public bool sub_layer_ordering_info_present_flag;
		public int log2_min_luma_coding_block_size_minus3;
		public int log2_diff_max_min_luma_coding_block_size;
		public int log2_min_luma_transform_block_size_minus2;
		public int log2_diff_max_min_luma_transform_block_size;
		public int max_transform_hierarchy_depth_inter;
		public int max_transform_hierarchy_depth_intra;
		public bool scaling_list_enabled;
		public bool scaling_list_data_present_flag;
		public bool amp_enabled_flag;
		public bool sample_adaptive_offset_enabled_flag;
		public bool pcm_enabled_flag;
		public int pcm_sample_bit_depth_luma_minus1;
		public int pcm_sample_bit_depth_chroma_minus1;
		public int log2_min_pcm_luma_coding_block_size_minus3;
		public int log2_diff_max_min_pcm_luma_coding_block_size;
		public bool pcm_loop_filter_disabled_flag;
		public int num_short_term_ref_pic_sets;
		public bool long_term_ref_pics_present_flag;
		public int num_long_term_ref_pics_sps;
		public bool temporal_mvp_enabled_flag;
		public bool strong_intra_smoothing_enabled_flag;
		public bool vui_parameters_present_flag;

		public Profile_tier_level profile_tier_level = new Profile_tier_level();
		/// <summary>
		/// Same sizing rule as in the VPS: at most 8 sub-layers come from u(3).
		/// </summary>
		public Sps_max[] sps_max = new Sps_max[9];
		/// <summary>
		/// Sized so that num_short_term_ref_pic_sets up to 65 can be indexed; the check in Parse
		/// rejects anything larger.
		/// </summary>
		public short_term_ref_pic_set_t[] short_term_ref_pic_set = new short_term_ref_pic_set_t[MAX_SHORT_TERM_REF_PIC_SET];
		public Vui_parameters vui = new Vui_parameters();

		public bool Parse(ReadOnlySpan<byte> vps)
		{
			var reader = new H26xBitstream(vps, H265.NUT.SPS);
			if (reader.Remain == 0)
				return false;

			video_parameter_set_id = reader.u(4);
			max_sub_layers_minus1 = reader.u(3);
			temporal_id_nesting_flag = reader.b();

			// The SPS carries the profile block right after the sub-layer count and nesting flag,
			// with the general profile present.
			if (!profile_tier_level.Parse(reader, true, max_sub_layers_minus1))
				return false;

			if (reader.Remain < 1) return false;

			seq_parameter_set_id = reader.ue(); if (seq_parameter_set_id > 15) return false;
			chroma_format_idc = reader.ue();
			// separate_colour_plane_flag is coded only for chroma_format_idc 3; otherwise it keeps
			// its previous value, false on a new object.
			if (chroma_format_idc == 3)
				separate_colour_plane_flag = reader.b();

			pic_width_in_luma_samples = reader.ue();
			pic_height_in_luma_samples = reader.ue();
			// Zero dimensions are refused outright, so ParseSize never starts from a zero width or
			// height after a successful parse.
			if (pic_width_in_luma_samples == 0 || pic_height_in_luma_samples == 0)
				return false;

			conformance_window_flag = reader.b();
			if (conformance_window_flag)
			{
				left_offset = reader.ue(); right_offset = reader.ue();
				top_offset = reader.ue(); bottom_offset = reader.ue();
			}

			bit_depth_luma_minus8 = reader.ue();
			bit_depth_chroma_minus8 = reader.ue();
			log2_max_pic_order_cnt_lsb_minus4 = reader.ue();
			sub_layer_ordering_info_present_flag = reader.b();
			for (int c = sub_layer_ordering_info_present_flag ? 0 : max_sub_layers_minus1; c <= max_sub_layers_minus1; c++)
			{
				sps_max[c].dec_pic_buffering_minus1 = reader.ue();
				sps_max[c].num_reorder_pics = reader.ue();
				sps_max[c].max_latency_increase_plus1 = reader.ue();
			}

			// Cheap early exit before the three block-size ue reads; a second guard follows them.
			if (reader.Remain < 4) return false;

			log2_min_luma_coding_block_size_minus3 = reader.ue();
			log2_diff_max_min_luma_coding_block_size = reader.ue();
			log2_min_luma_transform_block_size_minus2 = reader.ue();

			if (reader.Remain < 1) return false;

			log2_diff_max_min_luma_transform_block_size = reader.ue();
			max_transform_hierarchy_depth_inter = reader.ue();
			max_transform_hierarchy_depth_intra = reader.ue();
			scaling_list_enabled = reader.b();
			if (scaling_list_enabled)
			{
				scaling_list_data_present_flag = reader.b();
				// The scaling list syntax is nested inside the enabled flag here, unlike the PPS,
				// which reads its present flag unconditionally.
				if (scaling_list_data_present_flag && !hevc_parse_scaling_list_rbsp(reader))
					return false;
			}

			amp_enabled_flag = reader.b();
			sample_adaptive_offset_enabled_flag = reader.b();
			pcm_enabled_flag = reader.b();
			if (pcm_enabled_flag)
			{
				pcm_sample_bit_depth_luma_minus1 = reader.u(4);
				pcm_sample_bit_depth_chroma_minus1 = reader.u(4);
				log2_min_pcm_luma_coding_block_size_minus3 = reader.ue();
				log2_diff_max_min_pcm_luma_coding_block_size = reader.ue();
				pcm_loop_filter_disabled_flag = reader.b();
			}

			num_short_term_ref_pic_sets = reader.ue();
			// For example, 65 is accepted and fills the whole array, while 66 returns false.
			if (num_short_term_ref_pic_sets > MAX_SHORT_TERM_REF_PIC_SET)
				return false;

			// Each set's syntax is consumed in full and its delta POC count is stored as
			// num_delta_pocs.
			for (int i = 0; i < num_short_term_ref_pic_sets; i++)
			{
				// num ends up as this set's delta POC count, which the next set may depend on.
				int num = 0;
				// Set 0 cannot be predicted from an earlier set, so the inter-prediction flag is
				// read only when i != 0; short-circuiting keeps that bit unread for i == 0.
				if (i != 0 && reader.b())
				{
					// Sign bit and magnitude of the delta between sets are read and dropped.
					reader.skip(1); reader.ue();
					// Runs previous count + 1 times; a previous set with 3 deltas gives 4
					// iterations. In `reader.b() || reader.b()` the second bit is read only when
					// the first is 0: bits 1 count (one bit used), 0 then 1 count (two bits), 0
					// then 0 do not.
					for (int j = 0; j <= short_term_ref_pic_set[i - 1].num_delta_pocs; j++)
						if (reader.b() || reader.b()) num++;
				}
				else
				{
					int neg = reader.ue(), pos = reader.ue();
					// Each count stays under 16 (sps_max_dec_pic_buffering_minus1); larger ones mean a
					// corrupt set, which is refused rather than read on.
					if (neg < 0 || pos < 0 || neg + pos > 32)
						return false;
					// Each delta is a ue magnitude followed by one flag bit; neg = 2 and pos = 1
					// consume three such pairs.
					for (int j = 0; j < neg + pos; j++) { reader.ue(); reader.skip(1); }
					num = neg + pos;
				}
				short_term_ref_pic_set[i].num_delta_pocs = num;
			}

			long_term_ref_pics_present_flag = reader.b();
			if (long_term_ref_pics_present_flag)
			{
				num_long_term_ref_pics_sps = reader.ue();
				if (num_long_term_ref_pics_sps > MAX_LONG_TERM_REF_PIC_SET)
					return false;

				for (int i = 0; i < num_long_term_ref_pics_sps; i++)
				{
					// Each long-term entry is a POC LSB of log2_max_pic_order_cnt_lsb_minus4 + 4
					// bits plus one flag; with minus4 = 4 that is 8 + 1 = 9 bits skipped.
					reader.skip(log2_max_pic_order_cnt_lsb_minus4 + 4);
					reader.skip(1);
				}
			}

			temporal_mvp_enabled_flag = reader.b();
			strong_intra_smoothing_enabled_flag = reader.b();

			if (reader.Remain < 1) return false;

			vui_parameters_present_flag = reader.b();
			// The VUI block reads from the same reader, so it starts right after the preceding
			// flag.
			if (vui_parameters_present_flag && !vui.Parse(reader))
				return false;

			return true;
		}

		/// <summary>
		/// The dimensions come from whatever the fields hold after Parse, which is called without
		/// checking its result.
		/// </summary>
		public (ushort width, ushort height) ParseSize(ReadOnlySpan<byte> sps)
		{
			Parse(sps);
			int w = pic_width_in_luma_samples;
			int h = pic_height_in_luma_samples;
			if (conformance_window_flag)
			{
				// Each conformance offset is scaled by the chroma subsampling before it is taken
				// off. For example, 4:2:0 width 1920 with left 0 and right 4 gives 1920 - 8 = 1912,
				// and height 1088 with bottom_offset 4 gives 1080.
				int subW = (chroma_format_idc == 1 || chroma_format_idc == 2) && !separate_colour_plane_flag ? 2 : 1;
				int subH = chroma_format_idc == 1 && !separate_colour_plane_flag ? 2 : 1;
				w -= subW * left_offset; w -= subW * right_offset;
				h -= subH * top_offset; h -= subH * bottom_offset;
			}
			// The casts keep only the low 16 bits of each dimension.
			return ((ushort)w, (ushort)h);
		}
	}

	#endregion

	#region PROFILE_TIER_LEVEL

	public class Inner_profile_tier_level
	{
		public int profile_space;
		public bool tier_flag;
		public int profile_idc;
		public int profile_compatibility_flag;
		public bool progressive_source_flag; /* JCTVC-N0109 */
		public bool interlaced_source_flag;          /* JCTVC-N0109 */
		public bool non_packed_constraint_flag; /* JCTVC-N0109 */
		public bool frame_only_constraint_flag; /* JCTVC-N0109 */
		public bool max_12bit_constraint_flag;
		public bool max_10bit_constraint_flag;
		public bool max_8bit_constraint_flag;
		public bool max_422chroma_constraint_flag;
		public bool max_420chroma_constraint_flag;
		public bool max_monochrome_constraint_flag;
		public bool intra_constraint_flag;
		public bool one_picture_only_constraint_flag;
		public bool lower_bit_rate_constraint_flag;
		public bool inbld_flag;

		public bool Parse(H26xBitstream bs)
		{
			// 88 is the exact length of this block: 2 + 1 + 5 + 32 + 4 flags + 11 + 32 + 1.
			if (bs.Remain < 88)
				return false;

			profile_space = bs.u(2);
			tier_flag = bs.b();
			profile_idc = bs.u(5);
			profile_compatibility_flag = bs.u(32);
			progressive_source_flag = bs.b();
			interlaced_source_flag = bs.b();
			non_packed_constraint_flag = bs.b();
			frame_only_constraint_flag = bs.b();
			// 0xf000000 selects bits 24 through 27 of the 32 compatibility flags.
			if ((profile_idc >= 4 && profile_idc <= 7) || (profile_compatibility_flag & 0xf000000) != 0)
			{
				max_12bit_constraint_flag = bs.b();
				max_10bit_constraint_flag = bs.b();
				max_8bit_constraint_flag = bs.b();
				max_422chroma_constraint_flag = bs.b();
				max_420chroma_constraint_flag = bs.b();
				max_monochrome_constraint_flag = bs.b();
				intra_constraint_flag = bs.b();
				one_picture_only_constraint_flag = bs.b();
				lower_bit_rate_constraint_flag = bs.b();
				// Nine flags plus two skipped bits equal the 11 skipped in the else branch, so
				// both paths consume the same length.
				bs.skip(2);
			}
			else
				bs.skip(11);

			// 32 bits are passed over without being stored.
			bs.skip(32);
			// 0x7c000000 selects bits 26 through 30 of the compatibility flags.
			if ((profile_idc >= 1 && profile_idc <= 5) || (profile_compatibility_flag & 0x7c000000) != 0)
			{
				inbld_flag = bs.b();
			}
			else
				bs.skip(1);

			return true;
		}
	}

	public class Profile_tier_level
	{
		public const int MAX_SUBLAYERS = 8;
		public Inner_profile_tier_level inner = new Inner_profile_tier_level();
		public int general_level_idc;
		public bool[] sublayer_profile_present_flag = new bool[MAX_SUBLAYERS];
		public bool[] sublayer_level_present_flag = new bool[MAX_SUBLAYERS];
		public Inner_profile_tier_level[] sub_layer = new Inner_profile_tier_level[MAX_SUBLAYERS];
		public int[] sub_layer_level_idc = new int[MAX_SUBLAYERS];

		/// <summary>
		/// With profile_present false the general profile block is not read and inner keeps its
		/// previous values.
		/// </summary>
		public bool Parse(H26xBitstream bs, bool profile_present, int max_num_sub_layers_minus1)
		{
			if (profile_present && !inner.Parse(bs))
				return false;

			if (bs.Remain < 8) return false;

			general_level_idc = bs.u(8);

			// A single sub-layer has no per-sub-layer syntax, so only the level byte is read.
			if (max_num_sub_layers_minus1 > 0)
			{
				if (bs.Remain < 16) return false;

				// All 8 flag pairs are always read, 16 bits in total, matching the guard above;
				// pairs past the count are read with u(2) and discarded.
				for (int i = 0; i < MAX_SUBLAYERS; i++)
				{
					if (i < max_num_sub_layers_minus1)
					{
						// Flags are only ever set to true here; a 0 bit leaves the earlier value
						// in place.
						if (bs.b()) sublayer_profile_present_flag[i] = true;
						if (bs.b()) sublayer_level_present_flag[i] = true;
					}
					else
						bs.u(2);
				}
				for (int i = 0; i < max_num_sub_layers_minus1; i++)
				{
					// sub_layer entries start null and are created on first use by ??=; each inner
					// Parse checks its own 88 bits.
					if (sublayer_profile_present_flag[i] && !(sub_layer[i] ??= new Inner_profile_tier_level()).Parse(bs))
						return false;

					if (sublayer_level_present_flag[i])
					{
						if (bs.Remain < 8) return false;
						sub_layer_level_idc[i] = bs.u(8);
					}
				}
			}

			return true;
		}
	}


	#endregion

	#region SLICE_SEGMENT

	/// <summary>
	/// Reads only the leading first_slice_segment_in_pic_flag of a slice segment.
	/// </summary>
	public class Slice_segment
	{
		bool first_slice_segment_in_pic_flag;

		public bool Parse(ReadOnlySpan<byte> data)
		{
			var reader = new H26xBitstream(data, H265.NUT.FIND_ANY);
			// At least 3 must remain even though only one bit is read.
			if (reader.Remain < 3)
				return false;

			first_slice_segment_in_pic_flag = reader.b();
			return true;
		}

		/// <summary>
		/// Needs no instance; input that is too short returns false, the same result as a flag of
		/// 0.
		/// </summary>
		public static bool Is_first_slice_segment_in_pic_flag(ReadOnlySpan<byte> data)
		{
			var reader = new H26xBitstream(data, H265.NUT.FIND_ANY);
			if (reader.Remain < 3)
				return false;
			return reader.b();
		}
	}

	#endregion

	#region VUI

	public class Vui_parameters
	{
		public bool aspect_ratio_info_present_flag;
		public int aspect_ratio_idc;
		public int sar_width;
		public int sar_height;
		public bool overscan_info_present_flag;
		public bool overscan_appropriate_flag;
		public bool video_signal_type_present_flag;
		public int video_format;
		public bool video_full_range_flag;
		public bool colour_description_present_flag;
		public int colour_primaries;
		public int transfer_characteristics;
		public int matrix_coeffs;
		public bool chroma_loc_info_present_flag;
		public int sample_loc_type_top_field;
		public int sample_loc_type_bottom_field;
		public bool neutral_chroma_indication_flag;
		public bool field_seq_flag;
		public bool frame_field_info_present_flag;
		public bool default_display_window_flag;
		public int win_left_offset;
		public int win_right_offset;
		public int win_top_offset;
		public int win_bottom_offset;
		public bool vui_timing_info_present_flag;
		public int vui_num_units_in_tick;
		public int vui_time_scale;

		/// <summary>
		/// Reads from the SPS reader in place, so bits consumed here move that caller's position
		/// too.
		/// </summary>
		public bool Parse(H26xBitstream bs)
		{
			if (bs.Remain < 10)
				return false;

			aspect_ratio_info_present_flag = bs.b();
			if (aspect_ratio_info_present_flag)
			{
				aspect_ratio_idc = bs.u(8);
				// 255 carries an explicit 16-bit width and height; any other idc leaves sar_width
				// and sar_height unchanged.
				if (aspect_ratio_idc == 255 /* HEVC_EXTENDED_SAR */ )
				{
					sar_width = bs.u(16);
					sar_height = bs.u(16);
				}
			}
			overscan_info_present_flag = bs.b();
			if (overscan_info_present_flag)
				overscan_appropriate_flag = bs.b();
			video_signal_type_present_flag = bs.b();
			if (video_signal_type_present_flag)
			{
				video_format = bs.u(3);
				video_full_range_flag = bs.b();
				colour_description_present_flag = bs.b();
				if (colour_description_present_flag)
				{
					colour_primaries = bs.u(8);
					transfer_characteristics = bs.u(8);
					matrix_coeffs = bs.u(8);
				}
				else
				{
					// These defaults are written only when a signal type is present without a
					// colour description; with no signal type, none of the three fields is
					// written.
					colour_primaries = (int)HEVC.ColourPrimaries.UNSPECIFIED;
					transfer_characteristics = (int)HEVC.TransferCharacteristics.UNSPECIFIED;
					matrix_coeffs = (int)HEVC.MatrixCeffs.UNSPECIFIED;
				}
			}

			chroma_loc_info_present_flag = bs.b();
			if (chroma_loc_info_present_flag)
			{
				sample_loc_type_top_field = bs.ue();
				sample_loc_type_bottom_field = bs.ue();
			}
			neutral_chroma_indication_flag = bs.b();
			field_seq_flag = bs.b();
			frame_field_info_present_flag = bs.b();
			default_display_window_flag = bs.b();
			if (default_display_window_flag)
			{
				win_left_offset = bs.ue();
				win_right_offset = bs.ue();
				win_top_offset = bs.ue();
				win_bottom_offset = bs.ue();
			}
			vui_timing_info_present_flag = bs.b();
			if (vui_timing_info_present_flag)
			{
				vui_num_units_in_tick = bs.u(32);
				vui_time_scale = bs.u(32);
				// After timing values, at least 3 must remain or the whole VUI is rejected.
				if (bs.Remain < 3)
					return false;
			}

			// Success also requires at least one remaining, so a VUI ending exactly at the data's
			// end returns false.
			return bs.Remain > 0;
		}
	}

	#endregion

	#region SHORT_TERM_REF_PIC_SET
	/// <summary>
	/// A class form of the per-set delta count; Sequence_parameter_set keeps its counts in its own
	/// nested struct instead.
	/// </summary>
	public class Short_term_ref_pic_set
	{
		public uint num_delta_pocs;
	};
	#endregion

	#region SCALING_LIST

	/// <summary>
	/// Consumes a scaling_list_data block and keeps nothing; it only moves the shared reader past
	/// it, for 6 + 6 + 6 + 2 = 20 matrices.
	/// </summary>
	private static bool hevc_parse_scaling_list_rbsp(H26xBitstream bs)
	{
		if (bs.Remain < 16) return false;

		for (int sizeId = 0; sizeId < 4; sizeId++)
		{
			// For sizeId 3 the step of 3 visits only matrixId 0 and 3.
			for (int matrixId = 0; matrixId < 6; matrixId += ((sizeId == 3) ? 3 : 1))
			{
				// Flag 0 means the matrix is predicted, so only the ue reference delta follows.
				if (!bs.b())
					bs.ue();
				else
				{
					int nextCoef = 8;
					// 1 << (4 + 2 * sizeId) gives 16, 64, 256, 1024, capped at 64, so sizeId 0
					// reads 16 deltas and every other size reads 64.
					int coefNum = System.Math.Min(64, (1 << (4 + (sizeId << 1))));

					if (sizeId > 1)
					{
						// Sizes 2 and 3 carry a DC value, coded as an se offset from 8, before the
						// deltas.
						nextCoef = bs.se() + 8;
					}
					for (int i = 0; i < coefNum; i++)
					{
						// Adding 256 keeps the operand non-negative so % wraps into 0..255; for
						// example, (5 - 10 + 256) % 256 = 251.
						nextCoef = (nextCoef + bs.se() + 256) % 256;
					}
				}
			}
		}

		return true;
	}
	#endregion

	/// <summary>
	/// Upper limits for parameter set ids; PPS and SPS parsing check the same 63 and 15 with
	/// literal values.
	/// </summary>
	public class MAX_ID
	{
		public const int VPS = 15;
		public const int SPS = 15;
		public const int PPS = 63;
	};
}
