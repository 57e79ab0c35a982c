#nullable disable warnings

using System.Buffers;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvezo.Video
{
#if !WITHOUT_M4P_SUPPORT
	public class Mp4FragmentData
	{
#pragma warning disable MA0013 // class will be used outside this library
		public ArraySegment<byte> Buffer => new ArraySegment<byte>(_buffer, 0, _ofs);
		public int Ofs => _ofs;
		public int Size => _buffer.Length;

		public int Push() => _savedOfs = _ofs;
		public int Pop() => _ofs = _savedOfs;

		public void Write(byte value)
		{
			_buffer[_ofs++] = value;
		}

		public void Write(ReadOnlySpan<byte> vals)
		{
			vals.CopyTo(_buffer.AsSpan(_ofs, vals.Length));
			_ofs += vals.Length;
		}

		public void Write(List<byte> data)
		{
			data.CopyTo(0, _buffer, _ofs, data.Count);
			_ofs += data.Count;
		}

		public void Seek(int ofs) => _ofs = ofs;
		public void Skip(int diff) => _ofs += diff;

		// make ready for writing of AT LEAST size bytes
		public void Reset(int size)
		{
			_ofs = 0;
			if (size > _buffer.Length)
				_buffer = ArrayPool<byte>.Shared.Rent(size);
		}

		// make sure to have enough space for appending size bytes
		public void CheckCapacity(int size, bool append)
		{
			if (append)
			{
				int free = _buffer.Length - _ofs;
				if (size > free)
				{
					int newSize = 2 * (_buffer.Length + size);
					var newBuffer = ArrayPool<byte>.Shared.Rent(newSize);
					Array.Copy(_buffer, newBuffer, _ofs);
					_buffer = newBuffer;
				}
			}
			else
				Reset(size);
		}

		public ReadOnlySpan<byte> Close() => _buffer.AsSpan().Slice(0, _ofs);
#pragma warning restore MA0013 // class will be used outside this library

		byte[] _buffer = Array.Empty<byte>();
		int _ofs = 0;
		int _savedOfs = 0;
	};

	public struct MP4FrameInfo
	{
		
		readonly H26xCodec _codec;
		public readonly int _timescale;
		readonly HEVC.Sequence_parameter_set _hevcSps;

		public int _sampleDuration_inticks;
		public long _timestamp_inticks;

		public List<(int Offset, int Size)> _nals;
		public bool _isKeyFrame;
		public bool _insertAud;
		public bool _insertSpsPps;
		public bool _PorNoSPS;
		public int _idxVps;
		public int _idxAud;
		public int _idxSps;
		public int _idxPps;
		public byte[] _vps;
		public byte[] _sps;
		public byte[] _pps;
		public ushort _width;
		public ushort _height;

		public MP4FrameInfo(H26xCodec codec, int timescale)
		{
			_codec = codec;
			_timescale = timescale;
			_hevcSps = new HEVC.Sequence_parameter_set();

			_sampleDuration_inticks = 0;
			_timestamp_inticks = 0;
			_nals = new List<(int Offset, int Size)>();
			_isKeyFrame = false;
			_insertAud = false;
			_insertSpsPps = false;
			_PorNoSPS = false;
			_idxVps = 0;
			_idxAud = 0;
			_idxSps = 0;
			_idxPps = 0;
			_vps = Array.Empty<byte>();
			_sps = Array.Empty<byte>();
			_pps = Array.Empty<byte>();

			_width = 0;
			_height = 0;
		}

		public bool Update(ReadOnlySpan<byte> frame, long timestamp, int duration)
		{
			_sampleDuration_inticks = (int)Codecs.MP4.MillisToTicks(duration, _timescale);
			_timestamp_inticks = Codecs.MP4.MillisToTicks(timestamp, _timescale);
			_nals = H26x.TryGetFrameNalOffsets(frame, _codec, 
				out _idxAud, out _idxVps, out _idxSps, out _idxPps, out _, out _isKeyFrame);

			_insertAud = _idxAud == -1;
			_insertSpsPps = _isKeyFrame && _idxSps < 0;
			_PorNoSPS = false == _isKeyFrame || _idxSps < 0 || _idxPps < 0;
			if (_codec == H26xCodec.H265) _PorNoSPS |= _idxVps < 0;

			if (_PorNoSPS) 
				return false;

			if (_idxVps >= 0)
				_vps = frame.Slice(_nals[_idxVps].Offset + 3, _nals[_idxVps].Size - 3).ToArray();

			_sps = frame.Slice(_nals[_idxSps].Offset + 3, _nals[_idxSps].Size - 3).ToArray();
			_pps = frame.Slice(_nals[_idxPps].Offset + 3, _nals[_idxPps].Size - 3).ToArray();

			if (_codec == H26xCodec.H265)
				(_width, _height) = _hevcSps.ParseSize(_sps);
			else 
				(_width, _height) = H264SPS.Parse(_sps);

			return true;
		}
	}

	public class MP4Stream
	{

		public MP4Stream(H26xCodec codec, int maxFramesPerFragment = 1)
		{
			_codec = codec;
			_frameInfo = new MP4FrameInfo(codec, 90000);
			_maxFramesPerFragment = maxFramesPerFragment;
		}

		public MP4Stream(H26xCodec codec, ReadOnlySpan<byte> prevHash, int maxFramesPerFragment = 1) : this(codec, maxFramesPerFragment)
		{
			_lastHash = prevHash.ToArray();
		}


		const int _fps = 25;


		int _seqNumber = 0;
		H26xCodec _codec;
		bool _firstFragment = true;
		readonly int _maxFramesPerFragment;
		Mp4FragmentData _fragment = new Mp4FragmentData();
		MP4FrameInfo _frameInfo;
		int _modificationDatePatchPos;
		bool _moovInBuffer;
		long _lastTimestampMS;
		DateTimeOffset _lastFrameDataTime;
		HEVC.Sequence_parameter_set _hevs_sps = new HEVC.Sequence_parameter_set();
		byte[] _lastHash = new byte[] {
				0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
				0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
				0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08,
				0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08
			};

		// starting with I frame, writes ftyp, moov to buffer
		public void Restart()
		{
			_firstFragment = true;
			_fragment.Seek(0);
			_seqNumber = 0;
		}

		static readonly int[] Matrix = new[] { 0x00010000, 0x00, 0x00, 0x00, 0x00010000, 0x00, 0x00, 0x00, 0x40000000 };

		public bool BuildMoovHeader(MP4FrameInfo frameInfo, DateTimeOffset datetime)
		{
			var vps = frameInfo._vps.AsSpan();
			var sps = frameInfo._sps.AsSpan();
			var pps = frameInfo._pps.AsSpan();

			if (_codec == H26xCodec.H264 && (sps.Length < 1 || H264.AsNUT(sps[0]) != H264.NUT.SPS))
				return false;
			if (_codec == H26xCodec.H265 && (sps.Length < 1 || H265.AsNUT(sps[0]) != H265.NUT.SPS))
				return false;

			var secondsSince1904 = Codecs.MP4.Seconds(datetime);
			var zoneOffsetSeconds = (long)secondsSince1904 + datetime.Offset.Seconds;

			using (var h = new MP4Box(_fragment, "ftyp"))
			{
				h.Write("isom");
                h.W32(0x200);
                h.Write("isom");
				h.Write("iso6");
				h.Write("iso2");
				h.Write("mp41");
				h.Write(_codec == H26xCodec.H265 ? "hev1" : "avc1");
			}

			using (var moov = new MP4Box(_fragment, "moov"))
			{
				using (var h = new MP4Box(_fragment, "mvhd"))
				{
					h.W32(0x00);
					h.W32(secondsSince1904);
					_modificationDatePatchPos = _fragment.Ofs;

					h.W32(0x00);		// patched afterwards
					h.W32(0x3E8);
					h.W32(0x00);
					h.W32(0x10000);
					h.W32(0x1000000);
					h.W32(0x00);
					h.W32(0x00);

					for (var mi = 0; mi < 9; mi++)
						h.W32(Matrix[mi]);

					for (var pd = 0; pd < 6; pd++)
						h.W32(0);

					h.W32(0x02);
				}

				using (var t = new MP4Box(_fragment, "trak"))
				{
					using (var h = new MP4Box(_fragment, "tkhd"))
					{
						h.W32(0x03);
						h.W32((uint)zoneOffsetSeconds);
						h.W32(0x00);
						h.W32(0x01);
						h.W32(0x00);
						h.W32(0x00);
						h.W32(0x00);
						h.W32(0x00);
						h.W32(0x00);
						h.W32(0x00);
						
						for (var mi = 0; mi < 9; mi++)
							h.W32(Matrix[mi]);
						
						h.W32((uint)frameInfo._width << 16);
						h.W32((uint)frameInfo._height << 16);
					}

					using (var m = new MP4Box(_fragment, "mdia"))
					{
						m.Write("mdhd", 32);
						m.W32(0x00);
						m.W32(0x00);
						m.W32(0x00);
						m.W32((uint)frameInfo._timescale);
						m.W32(0x00);
						m.W32(0x55C40000);

						m.Write("hdlr", 45);
						m.W32(0x00);
						m.W32(0x00);
						m.Write("vide");

						m.W32(0x00);
						m.W32(0x00);
						m.W32(0x00);
						m.Write("VideoHandler\0");

						using (var i = new MP4Box(_fragment, "minf"))
						{
							using (var n = new MP4Box(_fragment, "vmhd"))
							{
								n.W32(0x01);
								n.W16(0x00);
								n.W16(0x00);
								n.W16(0x00);
								n.W16(0x00);
							}

							using (var n = new MP4Box(_fragment, "dinf"))
							{
								n.Write("dref", 28);
								n.W32(0x00);
								n.W32(0x01);
								n.W32(0x0C);
								n.Write("url ");
								n.W32(0x01);
							}

							using(var n = new MP4Box(_fragment, "stbl"))
							{
								using(var p = new MP4Box(_fragment, "stsd"))
								{
									p.W32(0x00);
									p.W32(0x01);

									using(var v = new MP4Box(_fragment, _codec == H26xCodec.H265 ? "hev1" : "avc1"))
									{
										v.W16(0x00);
										v.W16(0x00);
										v.W32(0x01);
										v.W32(0x00);
										v.W32(0x00);
										v.W32(0x00);
										v.W32(0x00);
										v.W16((ushort)frameInfo._width);
										v.W16((ushort)frameInfo._height);
										v.W32(0x480000);
										v.W32(0x480000);
										v.W32(0x00);
										v.W16(0x01);
										v.W64(0x00);			// 8
										v.W64(0x00);			// 16
										v.W64(0x00);			// 24
										v.W64(0x00);			// 32
										v.W16(0x18);
										v.W16(0xFFFF);


										if (_codec == H26xCodec.H264)
										{
											using(var avcC = new MP4Box(_fragment, "avcC"))
											{
												avcC.W8(0x01);
												avcC.W8(sps[1]);
												avcC.W8(sps[2]);
												avcC.W8(sps[3]);
												avcC.W8(0xff);
												avcC.W8(0xE1);
												avcC.W16((ushort)sps.Length);
												foreach (var b in sps)
													avcC.W8(b);
												avcC.W8(0x01);
												avcC.W16((ushort)pps.Length);
												foreach (var b in pps)
													avcC.W8(b);
											}
										}

										if (_codec == H26xCodec.H265)
										{
											using(var hvcC = new MP4Box(_fragment, "hvcC"))
											{
												hvcC.W8(0x01);													// configurationVersion
												hvcC.W8(0x01);											// general_profile_space | general_tier_flag | general_profile_idc
												hvcC.W32((uint)0b0110_0000_0000_0000_0000_0000_0000_0000);		// general_profile_compatibility_flags
												hvcC.W32((uint)0b1001_0000_0000_0000_0000_0000_0000_0000);		// general_constraint_indicator_flags
												hvcC.W16((ushort)0);											// general_constraint_indicator_flags (cont.)
												hvcC.W8(60);													// general_level_idc
												hvcC.W16((ushort)(0b1111 << 12 | (0 & 0xFFF)));					// min_spatial_segmentation_idc
												hvcC.W8((byte)(0b111111 << 2 | 0b00));							// parallelismType
												hvcC.W8((byte)(0b111111 << 2 | 0b01));							// chromaFormat 4:2:0
												hvcC.W8((byte)(0b11111 << 3 | 0b000));							// bitDepthLumaMinus8
												hvcC.W8((byte)(0b11111 << 3 | 0b000));							// bitDepthChromaMinus8
												hvcC.W16((ushort)(0b00 << 6));									// avgFrameRate
												hvcC.W8((byte)(0b00 << 6 | 0b001 << 3 | 0b1 << 2 | 0b11));		// constantFrameRate | numTemporalLayers | temporalIdNested | lengthSizeMinusOne
												hvcC.W8(0x03);													// numOfArrays
												hvcC.W8((byte)((byte)(HEVC.NUT.VPS) & 0b111111));				// array_completeness | reserved | NAL unit type
												hvcC.W16(0x0001);												// we have one VPS
												hvcC.W16((ushort)vps.Length);									// VPS length
												foreach (var b in vps)	
													hvcC.W8(b);													// content of vps
												hvcC.W8((byte)((byte)(HEVC.NUT.SPS) & 0b111111));				// array_completeness | reserved | NAL unit type
												hvcC.W16(0x0001);												// we have one SPS
												hvcC.W16((ushort)sps.Length);									// SPS length
												foreach (var b in sps)
													hvcC.W8(b);													// content of SPS
												hvcC.W8((byte)((byte)(HEVC.NUT.PPS) & 0b111111));				// array_completeness | reserved | NAL unit type
												hvcC.W16(0x0001);												// we have one PPS
												hvcC.W16((ushort)pps.Length);									// PPS length
												foreach (var b in pps)
													hvcC.W8(b);													// content of PPS
											}
										}

										using(var pasp = new MP4Box(_fragment, "pasp"))
										{
											pasp.W32(0x01);
											pasp.W32(0x01);
										}
									}
								}

								n.Write("stts", 16);
								n.W32(0x00);
								n.W32(0x00);
								n.Write("stsc", 16);
								n.W32(0x00);
								n.W32(0x00);
								n.Write("stsz", 20);
								n.W32(0x00);
								n.W32(0x00);
								n.W32(0x00);
								n.Write("stco", 16);
								n.W32(0x00);
								n.W32(0x00);
							}
						}
					}
				}
				using (var e = new MP4Box(_fragment, "mvex"))
				{
					using (var x = new MP4Box(_fragment, "trex"))
					{
						x.W32(0x00);
						x.W32(0x01);
						x.W32(0x01);
						x.W32(0x00);
						x.W32(0x00);
						x.W32(0x00);
					}
				}
				using (var u = new MP4Box(_fragment, "udta"))
				{
					using (var m = new MP4Box(_fragment, "meta"))
					{
						m.W32(0x00);

						using (var h = new MP4Box(_fragment, "hdlr"))
						{
							h.W32(0x00);
							h.W32(0x00);
							h.Write("mdirappl\0");
							h.W32(0x00);
							h.W32(0x00);
						}
						using (var i = new MP4Box(_fragment, "ilst"))
						{
							using (var t = new MP4Box(_fragment, "©too"))
							{
								using (var d = new MP4Box(_fragment, "data"))
								{
									d.W32(0x01);
									d.W32(0x00);
									d.Write("mp4writer@local");
								}
							}
						}
					}
				}
			}

			return true;
		}

		// always starting with I frame
		// frame includes Prefix NAL units + Coded slice for each slice
		public ReadOnlySpan<byte> BuildFragment(ReadOnlySpan<byte> frame, DateTimeOffset datetime, int duration, string json, bool append=false)
		{
			var timeStampMS = (uint)(datetime - _lastFrameDataTime).Milliseconds;
			_lastFrameDataTime = datetime;
			long timestamp = _firstFragment ? datetime.Millisecond : _lastTimestampMS;
			if (_firstFragment == false)
			{
				if (timeStampMS < 0 || timeStampMS > 1000)
					timeStampMS = (uint)40;
				timestamp += timeStampMS;
			}
			_lastTimestampMS = timestamp;

			return BuildFragment(frame, datetime, timestamp, duration, json, append);
		}

		public ReadOnlySpan<byte> BuildFragment(ReadOnlySpan<byte> frame, DateTimeOffset datetime, long timeStampMS, int duration, string json, bool append = false)
		{
			_frameInfo.Update(frame, timeStampMS, duration);
			_fragment.CheckCapacity(frame.Length + 4096, append);
			_moovInBuffer &= append;

			if (_firstFragment)
			{
				if (false == _frameInfo._isKeyFrame)
				{
                    Console.WriteLine($"MP$.BuildFragment()-Firstfragment waiting for I, cant start moov fragment with P");
					return new ReadOnlySpan<byte>();
				}

				if (false == BuildMoovHeader(_frameInfo, _lastFrameDataTime))
					return new ReadOnlySpan<byte>();
				_moovInBuffer = true;
				_firstFragment = false;
			}

			if (_moovInBuffer)
				MP4Box.W32(_fragment.Buffer.AsSpan(),
					Codecs.MP4.Seconds(_lastFrameDataTime),
					_modificationDatePatchPos);

			const int bitsSet = 0b00000000_00000000_00000011_00000101;
			var bitCount = System.Numerics.BitOperations.PopCount((uint)bitsSet);
			int nalHeadersLength = bitCount * 4;

			//  H264.AUD  /   H265.AUD 
			var AUD = _codec == H26xCodec.H264 ? H264.AUD : H265.AUD;
			var audLen = _frameInfo._insertAud ? (4 + AUD.Length) : 0;

			var bytestoSkip = audLen;
			if (_frameInfo._insertSpsPps)
				bytestoSkip += (_codec == H26xCodec.H265 ? _frameInfo._vps.Length + 4 : 0) + _frameInfo._sps.Length + 4 + _frameInfo._pps.Length + 4;
			foreach(var nal in _frameInfo._nals)
			{
				var size = nal.Size;
				bytestoSkip += (size - 3) + 4;
			}

			// prepare SEI >= 9
			List<byte> sei = null;
			if (string.IsNullOrEmpty(json) == false)
			{
				sei = H26xSEI.Encode(_codec, Encoding.UTF8.GetBytes(json));
				bytestoSkip += sei.Count + 4;
			}

			using (var m = new MP4Box(_fragment, "moof"))
			{
				m.Write("mfhd", 16);
				m.W32(0x00);
				m.W32((uint)_seqNumber++);

				using (var t = new MP4Box(_fragment, "traf"))
				{
					using (var tfhd = new MP4Box(_fragment, "tfhd"))
					{
						tfhd.W32(0x20);     // default_sample_flags_present
						tfhd.W32(0x01);     // track_id
						tfhd.W32(0x00);     // default_sample_flags
					}

					using (var tfdt = new MP4Box(_fragment, "tfdt"))
					{
						tfdt.W32(0x01000000);     // version, flags
						tfdt.W64((ulong)_frameInfo._timestamp_inticks);     // BaseMediaDecodeTime in ticks
					}

					using (var trun = new MP4Box(_fragment, "trun"))
					{
						trun.W32(1 | 4 | 256 | 512);           // data offset, first sample flags, duration present, size present
						trun.W32(1);                           // sample count
						trun.W32((uint)(88 + nalHeadersLength + 8));            // adding 8 for the mdat box header
						trun.W32(_frameInfo._isKeyFrame ? (uint)0x40 : 0x00);   // 0x40 = I, 0 = P
						trun.W32((uint)_frameInfo._sampleDuration_inticks);    // sample_duration
						trun.W32((uint)bytestoSkip);            // sample size
					}
				}
			}

			// mdat
			using (var mdat = new MP4Box(_fragment, "mdat"))
			{
				AddFrameToMdat(mdat, frame, _frameInfo, sei);
			}

			// return valid frame portion of _fragment
			return _fragment.Close();
		}

		private void AddFrameToMdat(MP4Box mdat, ReadOnlySpan<byte> frame, MP4FrameInfo frameInfo, List<byte> sei)
		{
			const int startCodeSize = 3;

			if(frameInfo._insertAud)									// A) Prepend AUD when the frame has none
				mdat.Write(_codec == H26xCodec.H264 ? H264.AUD : H265.AUD);

			if(sei != null)												// B) Inject SEI right after AUD
				mdat.Write(sei);

			if ( frameInfo._insertSpsPps)								// C) Insert parameter sets for key frames lacking them
			{
				if (_codec == H26xCodec.H265)
					mdat.Write(frameInfo._vps);
				mdat.Write(frameInfo._sps);
				mdat.Write(frameInfo._pps);
			}

			foreach (var nal in frameInfo._nals)						// D) Write NAL arrays
			{
				int offset = nal.Offset;
				int size = nal.Size;
				mdat.Write(frame.Slice(offset + startCodeSize, size - startCodeSize));
			}
		}

		public byte[] AppendHash(HashAlgo hasher)
		{
			using(var c = new MP4Box(_fragment, "free"))
			using(var h = new MP4Box(_fragment, "hash"))
			{
				h.W32((uint)hasher);
				h.Write(_lastHash.AsSpan());
				_fragment.Push();
				h.Write("mp4writer@local");
				ReadOnlySpan<byte> data = _fragment.Buffer.AsSpan();
				_lastHash = hasher switch
				{
					HashAlgo.Crc32 => System.IO.Hashing.Crc32.Hash(data),
					HashAlgo.Crc64 => System.IO.Hashing.Crc64.Hash(data),
					HashAlgo.MD5 => System.Security.Cryptography.MD5.HashData(data),
					HashAlgo.SHA256 => System.Security.Cryptography.SHA256.HashData(data),
					HashAlgo.SHA512 => System.Security.Cryptography.SHA512.HashData(data),
					HashAlgo.XxHash32 => System.IO.Hashing.XxHash32.Hash(data),
					HashAlgo.XxHash64 => System.IO.Hashing.XxHash64.Hash(data),
					HashAlgo.XxHash128 => System.IO.Hashing.XxHash128.Hash(data),
					HashAlgo.XxHash3 => System.IO.Hashing.XxHash3.Hash(data),
					_ => throw new ArgumentOutOfRangeException(nameof(hasher)),
				};
				_fragment.Pop();
				h.Write(_lastHash.AsSpan());
			}

			return _lastHash;
		}

		public ArraySegment<byte> Buffer => _fragment.Buffer;
	}
#endif
}
