using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Alvezo.Codecs;

/// <summary>
/// Class for MP4 parsing, analysis and manipulation
/// </summary>
public class MP4
{
    /// <summary>
    /// Unix epoch. Number of seconds between 1.Jan.1904 and 01.Jan.1970 00:00:00
    /// </summary>
    public const long Unix2Mp4Epoch = 2082844800;

	/// <summary>
	/// Track fragment decode time that indicates the fragment had no time code set
	/// </summary>
	public const long InvalidTfdt = -1;

	/// <summary>
	/// Search for a specific FourCC (4 character code) in given data.
	/// </summary>
	/// <param name="data">Data to be searched</param>
	/// <param name="fourCC">Four character code Tag of video codec. e.g. 'avc1', 'mjpg'</param>
	/// <param name="ofs">Start offset to continue searching for fourCC</param>
	/// <param name="stepSize">Stepping to use when searching. Default=4 as per mp4 spec</param>
	/// <returns>Offset of byte index where FourCC was found. If not found returns -1</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int FindFourCC(ReadOnlySpan<byte> data, string fourCC, int ofs = 0, int stepSize = 4)
	{
		while (ofs + 4 <= data.Length)
		{
			string tag4 = Encoding.ASCII.GetString(data.Slice(ofs, 4));
			if (tag4 == fourCC)
				return ofs;
			ofs += stepSize; // as per spec it must be 4, but some devices add random padding between elements
		}
		return -1;
	}

	/// <summary>
	/// Checks if there are any h264 codec FourCC in data
	/// </summary>
	/// <param name="data">Data to be searched (typically a short span ~16byte from the middle of the mp4)</param>
	/// <returns>true if any of h264 codec FourCC (avc1) is found, otherwise false</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsH264(ReadOnlySpan<byte> data)
	{
		var ofs = MP4.FindFourCC(data, "avc1");
		return ofs >= 0;
	}

	/// <summary>
	/// Checks if there are any h265/hevc codec FourCC in data
	/// </summary>
	/// <param name="data">Data to be searched (ideally a short span aprox 16byte from the middle of the mp4)</param>
	/// <returns>true if any of h265/hevc codec FourCC (hev1) is found, otherwise false</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsH265(ReadOnlySpan<byte> data)
	{
		var ofs = MP4.FindFourCC(data, "hev1");
		return ofs >= 0;
	}

	/// <summary>
	/// Get H26x codec used in given data span
	/// </summary>
	/// <param name="data">Data span to be investigated (ideally a short span aprox 16byte from the middle of the mp4)</param>
	/// <returns>Enum: Codec/Unknoen</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static H26xCodec GetCodec(ReadOnlySpan<byte> data)
	{
		if (IsH264(data))
			return H26xCodec.H264;
		if (IsH265(data))
			return H26xCodec.H265;
		return H26xCodec.Unknown;
	}

	/// <summary>
	/// Read mp4 tag (FourCC & Size)
	/// </summary>
	/// <param name="data">MP4 data start</param>
	/// <param name="ofs">Offset of where the tag starts</param>
	/// <returns>FourCC String & Size</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static (int Size, string FourCC) MP4Tag(ReadOnlySpan<byte> data, int ofs = 0)
	{
		if (ofs > data.Length - 8)
			return (0, "");

		var size = (data[ofs + 0] << 24) + (data[ofs + 1] << 16) + (data[ofs + 2] << 8) + data[ofs + 3];

		var tag = Encoding.ASCII.GetString(data.Slice(ofs + 4, 4));
		return (size, tag);
	}

	/// <summary>
	/// Read 32bit big endian signed integer
	/// </summary>
	/// <param name="data">Data</param>
	/// <param name="ofs">Offset</param>
	/// <returns>signed 32 bit</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int ReadInt32BE(ReadOnlySpan<byte> data, int ofs = 0)
	{
		if (ofs > data.Length - 8)
			return 0;
		return (data[ofs + 0] << 24) + (data[ofs + 1] << 16) + (data[ofs + 2] << 8) + data[ofs + 3];
	}

	/// <summary>
	/// Convert an mp4 frame into an annex-b style frame that RTP packetizers understand. Replace mp4 header and 32bit length values with start codes. Including update of each NAL unit length to be 1 
	/// </summary>
	/// <param name="codec"></param>
	/// <param name="frame"></param>
	/// <param name="json"></param>
	/// <returns></returns>
	public static unsafe bool MDat2Frame(H26xCodec codec, Span<byte> frame, ref string? json)
	{
		int p = 0;
		var (n, tag) = MP4Tag(frame, p);
		if (tag != "mdat")
			return false;
		if (n != frame.Length)
			return false;
		p += 8;
		frame.Slice(0, 8).Clear();

		while (p < frame.Length - 4)
		{
			n = ReadInt32BE(frame, p);
			fixed (byte* start = &frame[p])
				*(uint*)start = 0x01_00_00_00;
			p += 4;
			if (n < 0 || n > frame.Length - p)
				return false;

			if (json != null && json == "")
			{
				if ((codec == H26xCodec.H264 && H264.AsNUT(frame[p]) == H264.NUT.SEI) ||
				(codec == H26xCodec.H265 && H265.AsNUT(frame[p]) == H265.NUT.SEI))
				{
					var (uuid, data) = H26xSEI.Decode(codec, frame.Slice(p, n));
					if (uuid == H26xSEI.SelroLixXUserDataId)
						json = data;
				}
			}
			p += n;
		}
		return true;
	}

	/// <summary>
	/// Recursively search frame metadata.
	/// 
	/// Look for NALUs that are SEIs and contain uuid+string style user data.
	/// </summary>
	/// <param name="codec"></param>
	/// <param name="frame"></param>
	/// <returns></returns>
	public static Dictionary<Guid, string> GetFrameMetadata(H26xCodec codec, ReadOnlySpan<byte> frame)
	{
		var ret = new Dictionary<Guid, string>();
		int p = 0;
		var (n, tag) = MP4Tag(frame, p);
		if (tag != "mdat" || n != frame.Length)
			return ret;
		p += 8;
		while (p < frame.Length - 4)
		{
			n = ReadInt32BE(frame, p);
			p += 4;
			if (n < 0 || n > frame.Length - p)
				return ret;

			if ((codec == H26xCodec.H264 && H264.AsNUT(frame[p]) == H264.NUT.SEI) ||
				(codec == H26xCodec.H265 && H265.AsNUT(frame[p]) == H265.NUT.SEI))
			{
				var (uuid, data) = H26xSEI.Decode(codec, frame.Slice(p,n));
				if (uuid != Guid.Empty && data != string.Empty)
				{
					ret.Add(uuid, data);
				}
			}
			p += n;
		}
		return ret;
	}

	/// <summary>
	/// Recursively search mp4 file for box (=fourCC + size) that matches search tag 
	/// </summary>
	/// <param name="frame"></param>
	/// <param name="searchTag"></param>
	/// <param name="ofs">offset to start at default=0</param>
	/// <returns>offset & size of found tag. (0,0)=Not found</returns>
	/// <exception cref="Exception"></exception>
	public static (int ofs, int size) FindTagIdx(ReadOnlySpan<byte> frame, string searchTag, int ofs = 0)
	{
		while (ofs < frame.Length)
		{
			var (size, tag) = MP4Tag(frame, ofs);

			if (tag == searchTag)
			{
				if (size > frame.Length)
					throw new ArgumentException($"Invalid size tag in mp4. Tag reports {size} byte but frame has only {frame.Length} byte", nameof(frame));
				return (ofs, size);
			}

			ofs += size;
			if (size <= 0)
				break;
		}
		return (0, 0);
	}

	/// <summary>
	/// Recursively search mp4 file for box (=fourCC + size) that matches search tag 
	/// </summary>
	/// <param name="frame"></param>
	/// <param name="searchTag"></param>
	/// <param name="ofs">offset to start at default=0</param>
	/// <returns>offset & size of found tag. (0,0)=Not found</returns>
	/// <exception cref="Exception"></exception>
	public static (int ofs, int size) FindTagIdx(ReadOnlyMemory<byte> frame, string searchTag, int ofs = 0) => 
		MP4.FindTagIdx(frame.Span, searchTag, ofs);

	/// <summary>
	/// Find top level mp4 structure (fourCC+size) with given searchTag
	/// </summary>
	/// <param name="frame">mp4 data</param>
	/// <param name="searchTag">search tag e.g. "sidx</param>
	/// <returns>Tag boundaries, length 0 if not found</returns>
	public static ReadOnlySpan<byte> FindTag(ReadOnlySpan<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindTagIdx(frame, searchTag, 0);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Find top level mp4 structure (fourCC+size) with given searchTag
	/// </summary>
	/// <param name="frame">mp4 data</param>
	/// <param name="searchTag">search tag e.g. "sidx</param>
	/// <returns>Tag boundaries, length 0 if not found</returns>
	public static Span<byte> FindTag(Span<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindTagIdx(frame, searchTag, 0);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Find top level mp4 structure (fourCC+size) with given searchTag
	/// </summary>
	/// <param name="frame">mp4 data</param>
	/// <param name="searchTag">search tag e.g. "sidx</param>
	/// <returns>Tag boundaries, length 0 if not found</returns>
	public static ReadOnlyMemory<byte> FindTag(ReadOnlyMemory<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindTagIdx(frame.Span, searchTag, 0);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Find top level mp4 structure (fourCC+size) with given searchTag
	/// </summary>
	/// <param name="frame">mp4 data</param>
	/// <param name="searchTag">search tag e.g. "sidx</param>
	/// <returns>Tag boundaries, length 0 if not found</returns>
	public static Memory<byte> FindTag(Memory<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindTagIdx(frame.Span, searchTag, 0);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Recursively search mp4 file for box (=fourCC + size) that matches search tag 
	/// </summary>
	/// <param name="frame"></param>
	/// <param name="searchTag"></param>
	/// <returns>offset & size of found tag. (0,0)=Not found</returns>
	/// <exception cref="Exception"></exception>
	public static (int ofs, int size) FindSubTagIdx(ReadOnlySpan<byte> frame, string searchTag)
	{
		var ofs = 0;
		while (ofs < frame.Length)
		{
			var (size, tag) = MP4Tag(frame, ofs);

			if (tag == searchTag)
				return (ofs, size);

			if ((tag == "moov" || tag == "trak" || tag == "mdia" || tag == "minf" || tag == "stbl" ||
				tag == "moof" || tag == "traf" || tag == "mvex"))
			{
				var subBoxOfs = ofs + 8;
				var subFrame = frame.Slice(subBoxOfs, size - 8);

				var (o, s) = MP4.FindSubTagIdx(subFrame, searchTag);
				if (s > 0)
				{
					return (subBoxOfs + o, s);
				}
			}
			ofs += size;
			if (size <= 0)
				break;
		}
		return (0, 0);
	}

	/// <summary>
	/// Find specified mp4 box (=FourCC+size)
	/// </summary>
	/// <param name="frame"></param>
	/// <param name="searchTag"></param>
	/// <returns></returns>
	public static ReadOnlySpan<byte> FindSubTag(ReadOnlySpan<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindSubTagIdx(frame, searchTag);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Find specified mp4 box (=FourCC+size)
	/// </summary>
	/// <param name="frame"></param>
	/// <param name="searchTag"></param>
	/// <returns></returns>
	public static Span<byte> FindSubTag(Span<byte> frame, string searchTag)
	{
		var (ofs, size) = MP4.FindSubTagIdx(frame, searchTag);
		return frame.Slice(ofs, size);
	}

	/// <summary>
	/// Search for a specific tag in a file
	/// </summary>
	/// <param name="f">File</param>
	/// <param name="searchTag">Tag to search for</param>
	/// <param name="maxSize">Until this filesize is searched</param>
	/// <returns>File position</returns>
	public static async Task<long> FindNextTagAsync(FileStream f, string searchTag, long maxSize)
	{
		var sizBuf = new byte[4];
		var tagBuf = new byte[4];
		while (f.Position < maxSize)
		{
			var ofs = f.Position;
			int n;

			n = await f.ReadAsync(sizBuf);
			if (n < 4)
				break;

			n = await f.ReadAsync(tagBuf, 0, 4);
			if (n < 4)
				break;

			ulong siz = (ulong)((sizBuf[0] << 24) + (sizBuf[1] << 16) + (sizBuf[2] << 8) + sizBuf[3]);
			var tag = Encoding.ASCII.GetString(tagBuf);

			f.Seek(siz == 0 ? f.Length : ofs + (long)siz, SeekOrigin.Begin);

			if (tag == searchTag)
				return ofs;
		}
		return -1;
	}

	/// <summary>
	/// Semi-specific function to split a fragmented mp4 into its segments
	/// </summary>
	/// <param name="fName"></param>
	/// <returns></returns>
	public static async Task<List<long>> SplitFragmentedMp4FileSegmentsAsync(string fName)
	{
		var segments = new List<long>();
		using var f = new FileStream(fName, FileMode.Open, FileAccess.Read);
		var splitTag = "sidx";
		var maxSize = Math.Min(f.Length, 1024);
		var ofs = await FindNextTagAsync(f, splitTag, maxSize);
		if (ofs == -1)
			splitTag = "moof";
		f.Seek(0, SeekOrigin.Begin);
		do
		{
			ofs = await FindNextTagAsync(f, splitTag, f.Length);
			if (ofs > 0)
				segments.Add(ofs);
		}
		while (ofs > 0);
		return segments;
	}

	/// <summary>
	/// Parse complete mp4 from 
	/// </summary>
	/// <param name="mp4"></param>
	/// <param name="seqNo"></param>
	/// <param name="mp4Timestamp">mp4 timestamp respecting initial wall clock offset passed in</param>
	/// <param name="frames"></param>
	/// <param name="patch"></param>
	/// <returns></returns>
	public static bool ParseFragment(Memory<byte> mp4, ref uint seqNo, ref long mp4Timestamp, bool patch, out List<FrameEntry> frames)
	{
		frames = new();
		var tmpFrames = new List<FrameEntry>();

		var t = CreationTime(mp4.Span);
		var wasSeqNoZero = seqNo == 0;

		bool firstFrame = true;
		int position = 0;
		while (position < mp4.Length)
		{
			var (size, tag) = MP4Tag(mp4.Span, position);
			if (tag == "moof" && size > 8)
			{
				Span<byte> subbox = mp4.Span.Slice(position + 8, size - 8);
				var mfhd = MP4.FindSubTag(subbox, "mfhd");
				var tfdt = MP4.FindSubTag(subbox, "tfdt");
				var trun = MP4.FindSubTag(subbox, "trun");
				if (mfhd.Length != 16)
					return false;
				if (tfdt.Length != 20)
					return false;
				if (trun.Length < 32)
					return false;

				var isKeyframe = (MP4Box.U32(trun, 20) & 0x00_00_00_40) != 0;
				var durationTicks = (long)MP4Box.U32(trun, 24);

				if (firstFrame)
				{
					if (tfdt.Length == 20)
					{
						var timestamp90khz = MP4Box.I64(tfdt, 12);
						t = t.AddMilliseconds(MP4.TicksToMillis(timestamp90khz));
					}
				}

				if (patch)
				{
					MP4Box.W32(mfhd, seqNo++, 12);
					MP4Box.W64(tfdt, mp4Timestamp, 12);
				}
				else
				{
					seqNo = MP4Box.U32(mfhd, 12);
					mp4Timestamp = MP4Box.I64(tfdt, 12);
				}

				var frameDurationMs = MP4.TicksToMillis(durationTicks);
				var frameOffset = (firstFrame && wasSeqNoZero ? 0 : position);
				firstFrame = false;

				tmpFrames.Add(new FrameEntry(mp4, frameOffset, 0, (int)frameDurationMs, MP4.TicksToMillis(mp4Timestamp), t));

				t = t.AddMilliseconds(frameDurationMs);
				mp4Timestamp += durationTicks;
			}
			if (size <= 0)
				break;
			position += size;
		}

		for (var i = 0; i < tmpFrames.Count; i++)
		{
			var tf = tmpFrames[i];
			var end = i + 1 < tmpFrames.Count ? tmpFrames[i + 1].Offset : mp4.Length;

			frames.Add(new FrameEntry(mp4, tf.Offset, end - tf.Offset, tf.DurationMs, tf.TimestampMs, tf.Datetime));
		}

		return true;
	}

	private static long TfdtTimestamp(ReadOnlySpan<byte> tfdt)
	{
		if (tfdt.Length < 20)
			return InvalidTfdt;
		var timestamp90khz = MP4Box.I64(tfdt, 12);
		return timestamp90khz;
	}
	private static long TfdtTimestamp(ReadOnlyMemory<byte> tfdt) => TfdtTimestamp(tfdt.Span);

	private static long MillisFromFirstMoof(ReadOnlySpan<byte> moof)
	{
		var tfdt = MP4.FindSubTag(moof, "tfdt");
		var t = TfdtTimestamp(tfdt);
		if (t == InvalidTfdt)
			return 0;
		return TicksToMillis(t);
	}

	[Flags]
	public enum PresentationFlags
	{
		DataOfs = 0x000_001,
		FirstSampleFlag = 0x00_00_04,
		Keyframe = 0x00_00_40,
		SampleDuration = 0x00_00_100,
		SampleSize = 0x00_00_200,
		SampleFlags = 0x00_00_400,
		SampleSCTO = 0x00_00_800, // Sample composition time offset
	}

	public record FrameEntry(Memory<byte> mp4, int Offset, int Size, int DurationMs, long TimestampMs, DateTimeOffset Datetime);

	public static readonly DateTimeOffset Epoch = new DateTimeOffset(year: 1904, month: 1, day: 1, 0, 0, 0, TimeSpan.Zero);

	public static DateTimeOffset CreationTime(ReadOnlySpan<byte> data)
	{
		var mvhd = MP4.FindSubTag(data, "mvhd");
		var start = MP4Box.U32(mvhd, 12);
		var mvhdEnd = MP4Box.U32(mvhd, 16);
		var startMillis = MP4Box.U16(mvhd, 32);

		var d = FromSeconds(start);
		d = d.AddMilliseconds(startMillis);
		var deltaUTC = TimeSpan.FromSeconds((long)mvhdEnd - (long)start);
		return d.ToOffset(deltaUTC);
	}

	public static DateTimeOffset CreationTime(ReadOnlyMemory<byte> data) => CreationTime(data.Span);

	/// <summary>
	/// Find resolution of video track
	/// </summary>
	/// <param name="data"></param>
	/// <returns>(width, height)</returns>
	public static (int Width, int Height) Resolution(ReadOnlySpan<byte> data)
	{
		var tkhd = MP4.FindSubTag(data, "tkhd");
		var start = MP4Box.U32(tkhd, 12);
		var mvhdEnd = MP4Box.U32(tkhd, 16);
		var startMillis = MP4Box.U32(tkhd, 20);
		var width = (int)MP4Box.U32(tkhd, 84) >> 16;
		var height = (int)MP4Box.U32(tkhd, 88) >> 16;
		return (width, height);
	}


	public static uint Seconds(DateTimeOffset datetime)
	{
		var mp4secs = datetime.ToUnixTimeSeconds() + Unix2Mp4Epoch;
		return (uint)mp4secs;
	}

	public static DateTimeOffset FromSeconds(uint mp4Seconds)
	{
		var mp4secs = mp4Seconds - Unix2Mp4Epoch;
		return DateTimeOffset.FromUnixTimeSeconds(mp4secs);
	}

	public static long TicksToMillis(long timestamp, long scale = 90000) => timestamp / (scale / 1000);

	public static long MillisToTicks(long millis, long scale = 90000) => millis * (scale / 1000);

	/// <summary>
	/// Count number of frames for a mp4 fragment
	/// </summary>
	/// <param name="mp4">mp4 data</param>
	/// <returns>number of frames</returns>
	public static int CountFrames(ReadOnlySpan<byte> mp4)
	{
		var count = 0;
		var pos = 0;
		while (true)
		{
			var (ofs, tagSize) = FindTagIdx(mp4.Slice(pos), "moof");
			if (tagSize == 0)
				break;

			var trun = MP4.FindSubTag(mp4.Slice(pos + ofs, tagSize), "trun");
			if (trun.Length >= 16)
			{
				var sampleCount = BinaryPrimitives.ReadInt32BigEndian(trun.Slice(12, 4));
				count += sampleCount;
			}
			else
				count++;

			pos += ofs + tagSize;
		}
		return count;
	}

	/// <summary>
	/// Count number of frames for a mp4 fragment
	/// </summary>
	/// <param name="mp4">mp4 data</param>
	/// <returns>number of frames</returns>
	public static int CountFrames(ReadOnlyMemory<byte> mp4) => MP4.CountFrames(mp4.Span);

	/// <summary>
	/// Extract all tfdt timestamps from all moof boxes in an mp4 fragment
	/// </summary>
	/// <param name="mp4"></param>
	/// <returns></returns>
	public static IEnumerable<long> FrameTimestamps(ReadOnlySpan<byte> mp4)
	{
		var ret = new List<long>();

		var pos = 0;
		while (true)
		{
			var (ofs, tagSize) = FindTagIdx(mp4.Slice(pos), "moof");
			if (tagSize == 0)
				break;

			var tfdt = MP4.FindSubTag(mp4.Slice(pos + ofs, tagSize), "tfdt");

			if (tfdt.Length >= 20)
				ret.Add(MP4.TicksToMillis(BinaryPrimitives.ReadInt64BigEndian(tfdt.Slice(12, 8))));

			pos += ofs + tagSize;
		}

		return ret;
	}

	/// <summary>
	/// Split mp4 into frames. Each moof box marks the start of a frame. Frame extends to start of next moof (or end for last moof)
	/// </summary>
	/// <param name="mp4">mp4 data that is to be split into fragments</param>
	/// <param name="cancellationToken">Signal to a CancellationToken that the operation should be canceled</param>
	/// <returns>IEnumberable of mp4 frames (that reference slices of the original data)</returns>
	public static IEnumerable<ReadOnlyMemory<byte>> SplitFrames(ReadOnlyMemory<byte> mp4, CancellationToken cancellationToken = default)
	{
		foreach (var (ofs, siz) in SplitFrameSlices(mp4, cancellationToken))
			yield return mp4.Slice(ofs, siz);
	}

	/// <summary>
	/// Split mp4 into frames. Each moof box marks the start of a frame. Frame extends to start of next moof (or end for last moof)
	/// </summary>
	/// <param name="mp4">mp4 data that is to be split into fragments</param>
	/// <param name="cancellationToken">Signal to a CancellationToken that the operation should be canceled</param>
	/// <returns>IEnumberable of mp4 frames (that reference slices of the original data)</returns>
	public static IEnumerable<Memory<byte>> SplitFrames(Memory<byte> mp4, CancellationToken cancellationToken = default)
	{
		foreach (var (ofs, siz) in MP4.SplitFrameSlices(mp4, cancellationToken))
			yield return mp4.Slice(ofs, siz);
	}

	/// <summary>
	/// Split mp4 into frames. Each moof box marks the start of a frame. Frame extends to start of next moof (or end for last moof)
	/// </summary>
	/// <param name="mp4">mp4 data that is to be split into fragments</param>
	/// <param name="cancellationToken">Signal to a CancellationToken that the operation should be canceled</param>
	/// <returns>IEnumberable of mp4 frames (that reference slices of the original data)</returns>
	private static IEnumerable<(int Offset, int Size)> SplitFrameSlices(ReadOnlyMemory<byte> mp4, CancellationToken cancellationToken)
	{
		int b = 0;
		var (ofs, siz) = FindTagIdx(mp4, "moof", b);
		while (siz > 0 && !cancellationToken.IsCancellationRequested)
		{
			(ofs, siz) = FindTagIdx(mp4, "moof", b + ofs + siz);
			if (siz == 0)
				ofs = mp4.Length;

			yield return (b, ofs - b);
			b = ofs;
			ofs = 0;
		}
	}

	/// <summary>
	/// Enumerate all mdat boxes. There can be more than one inside one frame (typically when audio and video are in the mp4) 
	/// </summary>
	/// <param name="mp4">mp4 data</param>
	/// <returns>IEnumerable of mdat offset and size</returns>
	public static List<(int Offset, int Size)> EnumFrames(ReadOnlyMemory<byte> mp4)
	{
		List<(int Offset, int Size)> ret = new();
		int b = 0;
		while (true)
		{
			var (ofs, siz) = FindTagIdx(mp4, "mdat", b);
			if (siz == 0)
				break;

			ret.Add((ofs, siz));
			b = ofs + siz;
		}
		return ret;
	}

	/// <summary>
	/// Split mp4 into frames. Each moof box marks the start of a frame. Frame extends to start of next moof (or end for last moof)
	/// </summary>
	/// <param name="mp4">mp4 data</param>
	/// <param name="cb">Callback function called for each mp4 frame. Return true to continue enumeratino, false to exit</param>
	/// <returns></returns>
	public static void SplitFrames(ReadOnlyMemory<byte> mp4, Func<ReadOnlyMemory<byte>, bool> cb)
	{
		int b = 0;
		var (ofs, siz) = FindTagIdx(mp4, "moof", b);
		while (siz > 0)
		{
			(ofs, siz) = FindTagIdx(mp4, "moof", b + ofs + siz);
			if (siz == 0)
				ofs = mp4.Length;

			if (!cb(mp4.Slice(b, ofs - b)))
				siz = 0;

			b = ofs;
			ofs = 0;
		}
	}

	/// <summary>
	/// Get a list of frame timestamps and keyframe indications of a mp4 segment
	/// </summary>
	/// <param name="mp4">mp4 fragment</param>
	/// <returns>List of (millis, boolKeyframeIndication) tuples</returns>
	public static IEnumerable<(long tsms, bool keyframe)> FrameTimestampsAndKeyframe(ReadOnlySpan<byte> mp4)
	{
		var ret = new List<(long ts, bool keyframe)>();

		var pos = 0;
		while (true)
		{
			var (ofs, tagSize) = FindTagIdx(mp4.Slice(pos), "moof");
			if (tagSize == 0)
				break;

			var tfdt = MP4.FindSubTag(mp4.Slice(pos + ofs, tagSize), "tfdt");
			var trun = MP4.FindSubTag(mp4.Slice(pos + ofs, tagSize), "trun");

			if (tfdt.Length >= 20)
				ret.Add((MP4.TicksToMillis(BinaryPrimitives.ReadInt64BigEndian(tfdt.Slice(12, 8))), (MP4Box.U32(trun, 20) & 0x00_00_00_40) != 0));

			pos += ofs + tagSize;
		}

		return ret;
	}

	/// <summary>
	/// Check if mp4 segment is a keyframe or not
	/// </summary>
	/// <param name="mp4">mp4 fragment</param>
	/// <returns>boolkeyframe indication</returns>
	public static bool IsKeyframe(ReadOnlySpan<byte> mp4)
	{
		var ret = new List<long>();
		var pos = 0;
		while (true)
		{
			var (ofs, tagSize) = FindTagIdx(mp4.Slice(pos), "moof");
			if (tagSize == 0)
				break;

			var trun = MP4.FindSubTag(mp4.Slice(pos + ofs, tagSize), "trun");

			if (trun.Length >= 20)
			{
				var flags = MP4Box.U32(trun, 20);
				return (flags & 0x00_00_00_40) != 0;
			}
			pos += ofs + tagSize;
		}
		return false;
	}

	/// <summary>
	/// Get list of UUID tags in mp4 file. Only required when dealing with custom mp4
	/// </summary>
	/// <param name="mp4Data"></param>
	/// <returns>key=UUID (16), value=data(size-24)</returns>
	public static Dictionary<string, ReadOnlyMemory<byte>> GetUUIDs(ReadOnlyMemory<byte> mp4Data)
	{
		var result = new Dictionary<string, ReadOnlyMemory<byte>>();
		int ofs = 0;
		while (ofs + 8<= mp4Data.Length)
		{
			var (uuidOfs, uuidSize) = MP4.FindTagIdx(mp4Data.Slice(ofs), "uuid");
			if (uuidSize == 0)
				break;

			ofs += uuidOfs;
			if (uuidSize >= 24 && (ofs + uuidSize) <= mp4Data.Length)
			{
				// skip size/fourcc at front
				var uuid = BitConverter.ToString(mp4Data.Slice(ofs+8, 16).ToArray()).Replace("-", "").ToLower();

				var startDataOfs = ofs + 24;
				var endOfs = ofs + uuidSize;

				if (endOfs <= mp4Data.Length)
				{
					result[uuid] = mp4Data.Slice(startDataOfs, endOfs - startDataOfs);
				}
			}
			ofs += uuidSize;
		}

		return result;
	}

	public static byte[] AppendBox(ReadOnlySpan<byte> src, string fourCC, ReadOnlySpan<byte> data)
	{
		var len = (uint)(data.Length + 8);
		var dstBuf = new byte[src.Length + len];

		src.CopyTo(dstBuf.AsSpan(..src.Length));

		var ofs = src.Length;
		BinaryPrimitives.WriteUInt32BigEndian(dstBuf.AsSpan().Slice(ofs, 4), len);
		Encoding.ASCII.GetBytes(fourCC.AsSpan(), dstBuf.AsSpan(ofs + 4, 4));
		data.CopyTo(dstBuf.AsSpan(ofs + 8));

		return dstBuf;
	}
}
