/*
 * Packs H.264 or H.265 frames into fragmented MP4 inside one reusable buffer. The first
 * BuildFragment call after construction or Restart needs a key frame and writes ftyp and moov from
 * that frame's parameter sets; every call then adds a moof plus an mdat that holds the frame as
 * length-prefixed NAL units, optionally with a JSON SEI. Without append the buffer restarts at
 * offset 0, so the returned memory holds only this call's boxes; with append, the boxes
 * accumulate. AppendHash, AppendUUID and AppendFree add further boxes after these in the same
 * buffer.
 */
using System.Collections.Generic;
using System.IO.Hashing;
using System.Runtime.Intrinsics.X86;
using System.Security.Cryptography;
using System.Text;

namespace Alvezo.Codecs;

    public class MP4Stream : IDisposable
    {
        /// <summary>
        /// Frame rate assumed for the fallback time step: 1000/25 gives 40 ms.
        /// </summary>
        private const int _fps = 25;
        private H26xCodec _codec;
        private readonly int _maxFramesPerFragment;
        private readonly bool _autoRestartOnKeyframe;
        private int _seqNumber = 0;
        /// <summary>
        /// Mutable struct field: calls to _frameInfo.Update change this stored value, which is how
        /// parameter sets persist between frames.
        /// </summary>
        private MP4FrameInfo _frameInfo;
        /// <summary>
        /// Running presentation time in milliseconds; MP4FrameInfo.Update converts it to ticks.
        /// </summary>
        private long _timestamp;
        /// <summary>
        /// base for the time difference since the last frame
        /// </summary>
        private DateTimeOffset _lastFrameDateTime = new();
        private bool _firstFragment = true;
        
        private Mp4FragmentData _fragment = new();

        public H26xCodec Codec => _codec;
        /// <summary>
        /// Number of moof boxes written since the last Restart.
        /// </summary>
        public int Count => _seqNumber;
        /// <summary>
        /// Gaps longer than this many milliseconds are replaced by the 40 ms default step.
        /// </summary>
        public int MaxFrameDifference { get; set; } = 3000; //ms

        public ArraySegment<byte> Buffer => _fragment.Buffer;

        private HEVC.Sequence_parameter_set _hevs_sps = new();

        public MP4Stream(H26xCodec codec, int maxFramesPerFragment = 1, bool autoRestartOnKeyframe = false)
        {
            _codec = codec;
            // 90000 ticks per second is the media timescale written to mdhd and used for tfdt
            // times and sample durations.
            _frameInfo = new MP4FrameInfo(codec, 90000);
            _maxFramesPerFragment = maxFramesPerFragment;
            _autoRestartOnKeyframe = autoRestartOnKeyframe;
        }

        /// <summary>
        /// Continues a hash chain: prevHash replaces the default seed used by the next AppendHash.
        /// </summary>
        public MP4Stream(H26xCodec codec, ReadOnlySpan<byte> prevHash, int maxFramesPerFragment = 1) : this(codec, maxFramesPerFragment, false)
        {
            _lastHash = prevHash.ToArray();

        }

        /// <summary>
        /// Keeps the buffer but moves to offset 0; the next BuildFragment must get a key frame and
        /// writes a fresh ftyp and moov, with sequence number and time starting again at 0.
        /// </summary>
        public void Restart()
        {
            _firstFragment = true;
            _fragment.Seek(0);
            _seqNumber = 0;
            _timestamp = 0;
        }
        
        /// <summary>
        /// Ensures at least initialBufferSize bytes are available from offset 0 before restarting.
        /// </summary>
        public void Restart(int initialBufferSize)
        {
            _fragment.CheckCapacity(initialBufferSize, false);
            Restart();
        }

        /// <summary>
        /// Identity transform in fixed point: 1&lt;&lt;16 is 1.0 in 16.16 format and 1&lt;&lt;30 is
        /// 1.0 in 2.30 format.
        /// </summary>
        private static readonly int[] Matrix = [1 << 16, 0, 0, 0, 1 << 16, 0, 0, 0, 1 << 30];

        /// <summary>
        /// Writes ftyp and moov for one video track, using frameInfo's parameter sets and size.
        /// Returns false without writing anything when the stored SPS does not begin with an SPS
        /// NAL header for this codec, for example when no SPS has been read yet. The sample tables
        /// stay empty because each moof describes its own samples.
        /// </summary>
        public bool BuildMoovHeader(MP4FrameInfo frameInfo, DateTimeOffset datetime)
        {
            var vps = frameInfo._vps;
            var sps = frameInfo._sps;
            var pps = frameInfo._pps;
            
            if (_codec == H26xCodec.H264)
            {
                if (sps.Length < 1 || H264.AsNUT(sps[0]) != H264.NUT.SPS) return false;
            }
            if (_codec == H26xCodec.H265)
            {
                if (sps.Length < 1 || H265.AsNUT(sps[0]) != H265.NUT.SPS) return false;
            }

            short millisec = (short)datetime.Millisecond;
            uint timeSinceMidnight = MP4.Seconds(datetime);
            // Adds the offset in seconds; a negative zone offset wraps around through the uint cast.
            uint timeSinceMidnightWithTimezone = timeSinceMidnight + (uint)(int)datetime.Offset.TotalSeconds;

            using (var ftyp = new MP4Box(_fragment, "ftyp"))
            {
                ftyp.Write("isom");
                ftyp.W32(512);
                ftyp.Write("isom");
                ftyp.Write("iso6");
                ftyp.Write("iso2");
                ftyp.Write("mp41");
                ftyp.Write(_codec == H26xCodec.H264 ? "avc1" : "hev1");
            }

            using (new MP4Box(_fragment, "moov"))
            {
                using (var mvhd = new MP4Box(_fragment, "mvhd"))
                {
                    // Version 0, so the two times, timescale 1000 and duration 0 are 32-bit
                    // fields; rate 0x00010000 is 1.0.
                    mvhd.W32(0);
                    mvhd.W32(timeSinceMidnight);
                    mvhd.W32(timeSinceMidnightWithTimezone);
                    mvhd.W32(1000);
                    mvhd.W32(0);
                    mvhd.W32(0x00010000);
                    mvhd.W16(millisec);
                    mvhd.W16(0);
                    mvhd.W32(0);
                    mvhd.W32(0);
                    foreach (var matrix in Matrix)
                    {
                        mvhd.W32(matrix);
                    }

                    for (int i = 0; i < 6; i++)
                    {
                        mvhd.W32(0);
                    }
                    // Next free track ID; the single track uses 1.
                    mvhd.W32(2);
                }
                using (new MP4Box(_fragment, "trak"))
                {
                    using (var tkhd = new MP4Box(_fragment, "tkhd"))
                    {
                        // Flags 3 mark the track as enabled and in the movie; the width and height
                        // below are 16.16 fixed point.
                        tkhd.W32(0x03);
                        tkhd.W32(timeSinceMidnightWithTimezone);
                        tkhd.W32(0);
                        tkhd.W32(1);
                        tkhd.W32(0);
                        tkhd.W32(0);
                        tkhd.W32(0);
                        tkhd.W32(0);
                        tkhd.W32(0);
                        tkhd.W32(0);
                        foreach (var matrix in Matrix)
                        {
                            tkhd.W32(matrix);
                        }
                        tkhd.W32(frameInfo._width<<16);
                        tkhd.W32(frameInfo._height<<16);
                    }
                    using (new MP4Box(_fragment, "mdia"))
                    {
                        using (var mdhd = new MP4Box(_fragment, "mdhd"))
                        {
                            mdhd.W32(0);
                            mdhd.W32(0);
                            mdhd.W32(0);
                            mdhd.W32(frameInfo._timescale);
                            mdhd.W32(0);
                            mdhd.W32(0x55c40000);
                        }
                        using (var hdlr = new MP4Box(_fragment, "hdlr"))
                        {
                            hdlr.W32(0);
                            hdlr.W32(0);
                            hdlr.Write("vide");
                            hdlr.W32(0);
                            hdlr.W32(0);
                            hdlr.W32(0);
                            hdlr.Write("VideoHandler\x00");
                        }
                        using (new MP4Box(_fragment, "minf"))
                        {
                            using (var vmhd = new MP4Box(_fragment, "vmhd"))
                            {
                                vmhd.W32(1);
                                vmhd.W16(0);
                                vmhd.W16(0);
                                vmhd.W16(0);
                                vmhd.W16(0);
                            }
                            using (var dinf = new MP4Box(_fragment, "dinf"))
                            {
                                // A child header with a precomputed size: 8 header + 4
                                // version/flags + 4 entry count + 12 for the single url entry =
                                // 28. Flag 1 on that entry marks the media as being in the same
                                // file.
                                dinf.Write("dref", 28);
                                dinf.W32(0);
                                dinf.W32(1);
                                dinf.W32(12);
                                dinf.Write("url ");
                                dinf.W32(1);
                            }
                            using (var stbl = new MP4Box(_fragment, "stbl"))
                            {
                                using (var stsd = new MP4Box(_fragment, "stsd"))
                                {
                                    stsd.W32(0);
                                    stsd.W32(1);
                                    using (var avc1 = new MP4Box(_fragment, _codec == H26xCodec.H264 ? "avc1" : "hev1"))
                                    {
                                        // Six reserved zero bytes and data reference index 1,
                                        // written as two 16-bit zeros and a 32-bit 1.
                                        avc1.W16(0);
                                        avc1.W16(0);
                                        avc1.W32(1);
                                        avc1.W32(0);
                                        avc1.W32(0);
                                        avc1.W32(0);
                                        avc1.W32(0);
                                        avc1.W16(frameInfo._width);
                                        avc1.W16(frameInfo._height);
                                        // 72 dpi horizontal and vertical resolution in 16.16; then
                                        // frame count 1, a 32-byte empty compressor name, depth 24
                                        // and pre-defined -1.
                                        avc1.W32(0x480000);
                                        avc1.W32(0x480000);
                                        avc1.W32(0);
                                        avc1.W16(1);
                                        avc1.W64(0);
                                        avc1.W64(0);
                                        avc1.W64(0);
                                        avc1.W64(0);
                                        avc1.W16(0x18);
                                        avc1.W16(0xffff);
                                        if (_codec == H26xCodec.H264)
                                        {
                                            using var avcC = new MP4Box(_fragment, "avcC");
                                            // Version 1, then profile, compatibility and level
                                            // copied from SPS bytes 1 to 3, because the stored SPS
                                            // still begins with its NAL header byte. 0xff sets
                                            // length size minus one to 3, matching the 4-byte NAL
                                            // lengths in mdat, and 0xe1 declares one SPS.
                                            avcC.W8(0x01);
                                            avcC.W8(sps[1]);
                                            avcC.W8(sps[2]);
                                            avcC.W8(sps[3]);
                                            avcC.W8(0xff);
                                            avcC.W8(0xe1);
                                            avcC.W16((ushort)sps.Length);
                                            foreach (var _sps in sps)
                                            {
                                                avcC.W8(_sps);
                                            }

                                            avcC.W8(0x01);
                                            avcC.W16((ushort)pps.Length);
                                            foreach (var _pps in pps)
                                            {
                                                avcC.W8(_pps);
                                            }
                                        }

                                        if (_codec == H26xCodec.H265)
                                        {
                                            using var hvcC = new MP4Box(_fragment, "hvcC");
                                            // The fields after the version are fixed constants,
                                            // not values parsed from the SPS. 0x0f sets a 4-byte
                                            // NAL length, and three arrays follow with NAL types
                                            // 32, 33 and 34 for VPS, SPS and PPS, each holding one
                                            // unit.
                                            hvcC.W8(0x01);
                                            hvcC.W8(0x01);
                                            hvcC.W32(0x60000000);
                                            hvcC.W32(0x90000000);
                                            hvcC.W16(0x0000);
                                            hvcC.W8(0x3c);
                                            hvcC.W16(0xf000);
                                            hvcC.W8(0xfc);
                                            hvcC.W8(0xfd);
                                            hvcC.W8(0xf8);
                                            hvcC.W8(0xf8);
                                            hvcC.W16(0x0000);
                                            hvcC.W8(0x0f);
                                            hvcC.W8(0x03);
                                            hvcC.W8(32);
                                            hvcC.W16(1);
                                            hvcC.W16((ushort)vps.Length);
                                            foreach (var _vps in vps)
                                            {
                                                hvcC.W8(_vps);
                                            }
                                            hvcC.W8(33);
                                            hvcC.W16(1);
                                            hvcC.W16((ushort)sps.Length);
                                            foreach (var _sps in sps)
                                            {
                                                hvcC.W8(_sps);
                                            }
                                            hvcC.W8(34);
                                            hvcC.W16(1);
                                            hvcC.W16((ushort)pps.Length);
                                            foreach (var _pps in pps)
                                            {
                                                hvcC.W8(_pps);
                                            }
                                        }

                                        // Square pixels: a 1:1 aspect ratio.
                                        using var pasp = new MP4Box(_fragment, "pasp");
                                        pasp.W32(1);
                                        pasp.W32(1);
                                    }
                                }
                                // Empty sample tables: each is a fixed-size box with entry count
                                // 0; e.g. stsz is 8 header + 4 version + 4 sample size + 4 count =
                                // 20 bytes.
                                stbl.Write("stts", 16);
                                stbl.W32(0);
                                stbl.W32(0);

                                stbl.Write("stsc", 16);
                                stbl.W32(0);
                                stbl.W32(0);

                                stbl.Write("stsz", 20);
                                stbl.W32(0);
                                stbl.W32(0);
                                stbl.W32(0);

                                stbl.Write("stco", 16);
                                stbl.W32(0);
                                stbl.W32(0);
                            }
                        }
                    }
                }
                using (new MP4Box(_fragment, "mvex"))
                {
                    using var trex = new MP4Box(_fragment, "trex");
                    // Defaults for track 1 with sample description 1; duration, size and flags
                    // default to 0 because each trun supplies them.
                    trex.W32(0);
                    trex.W32(1);
                    trex.W32(1);
                    trex.W32(0);
                    trex.W32(0);
                    trex.W32(0);
                }
                
                using (new MP4Box(_fragment, "udta"))
                {
                    using var meta = new MP4Box(_fragment, "meta");
                    meta.W32(0);
                    using (var hdlr = new MP4Box(_fragment, "hdlr"))
                    {
                        hdlr.W32(0);
                        hdlr.W32(0);
                        hdlr.Write("mdirappl\0");
                        hdlr.W32(0);
                        hdlr.W32(0);
                    }

                    using (new MP4Box(_fragment, "ilst"))
                    {
                        using (new MP4Box(_fragment, "©too"))
                        {
                            // Data type 1 marks UTF-8 text; the following word, 0, is the locale.
                            using var data = new MP4Box(_fragment, "data");
                            data.W32(1);
                            data.W32(0);
                            data.Write("jdoe@example");
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Primes the stored VPS, SPS and PPS from a frame that carries them, so later frames
        /// without parameter sets can still be written; returns false when the frame lacks a
        /// required set.
        /// </summary>
        public bool SetRepeatableHeaderParams(ReadOnlyMemory<byte> frame)
        {
            return _frameInfo.Update(frame.Span, 0, 0);
        }

        /// <summary>
        /// Derives the timestamp from wall-clock gaps between calls. Example: calls 40 ms apart
        /// advance _timestamp by 40, while a 5 s gap or a clock going backwards also advances it by
        /// only 40. The first fragment after a restart stays at time 0.
        /// </summary>
        public Memory<byte> BuildFragment(ReadOnlySpan<byte> frame, DateTimeOffset datetime, int duration, string json, bool append = false)
        {
            double diff = (datetime - _lastFrameDateTime).TotalMilliseconds;
            _lastFrameDateTime = datetime;

            // With auto-restart on, every call without append restarts whatever the frame type, so
            // each output begins with its own ftyp and moov and needs a key frame.
            if (_autoRestartOnKeyframe && !append)
            {
                Restart();
            }

            if (!_firstFragment)
            {
                if (diff <= 0 || diff > this.MaxFrameDifference) diff = (1000/_fps);
                _timestamp += (long)diff;
            }

            return BuildFragment(frame, datetime, _timestamp, duration, json, append);
        }
        
        /// <summary>
        /// Builds moof plus mdat for one frame at timeStampMS. Returns an empty Memory when this
        /// would be the first fragment but the frame is not a key frame, or when the moov header
        /// cannot be built; without append, the buffer offset has already been reset by then.
        /// </summary>
        public Memory<byte> BuildFragment(ReadOnlySpan<byte> frame, DateTimeOffset datetime, long timeStampMS, int duration, string json, bool append = false)
        {
            _frameInfo.Update(frame, timeStampMS, duration);

            // Writes never grow the buffer, so everything except the frame bytes, including
            // ftyp/moov, moof, inserted parameter sets and the SEI, has to fit in the 4096 extra
            // bytes.
            _fragment.CheckCapacity(frame.Length + 4096, append);

            if (_firstFragment)
            {
                if (!_frameInfo._isKeyFrame)
                {
                    Console.WriteLine("MP4.BuildFragment()-Firstfragment waiting for I, cant start moov fragment with P");
                    return null;
                }

                if (!BuildMoovHeader(_frameInfo, datetime))
                {
                    return null;
                }
                _firstFragment = false;
            }

            // trun flags 0x305 (decimal 773) enable four optional 32-bit fields: data offset,
            // first sample flags, sample duration and sample size, giving 4 × 4 = 16 bytes.
            var trunExtra = System.Numerics.BitOperations.PopCount(773u) * 0x4;

            //mdat pre calc
            var aud = _codec == H26xCodec.H264 ? H264.AUD : H265.AUD;
            // The mdat payload size is computed before writing because trun carries it. Each NAL
            // entry loses its three leading bytes and gains a 4-byte length, e.g. an entry of size
            // 103 adds 104.
            int mdatLen = _frameInfo._insertAud ? 0x4 + aud.Length : 0;
            foreach (var nal in _frameInfo._nals)
            {
                var (offset, size) = nal;
                {
                    mdatLen += size - 3 + 4;
                }
            }

            if (_frameInfo._insertSpsPps)
            {
                if (_codec == H26xCodec.H265)
                {
                    mdatLen += _frameInfo._vps.Length + 4;
                }

                mdatLen += _frameInfo._sps.Length + 4;
                mdatLen += _frameInfo._pps.Length + 4;
            }
            
            List<byte>? sei = null;
            if (!string.IsNullOrEmpty(json))
            {
                // The JSON becomes an SEI NAL built from the codec, the UTF-8 bytes and a fixed
                // id; it is written length-prefixed, hence the +4.
                var id = H26xSEI.SelroLixXUserDataId.ToByteArray();
                var js = Encoding.UTF8.GetBytes(json);
                sei = H26xSEI.Encode(_codec, js, false, false, id);
                mdatLen += sei.Count + 4;
            }

            using (var moof = new MP4Box(_fragment, "moof"))
            {
                moof.Write("mfhd", 16);
                moof.W32(0);
                // Sequence numbers start at 0 after each restart and rise by one per fragment.
                moof.W32(_seqNumber++);

                using (new MP4Box(_fragment, "traf"))
                {
                    using (var tfhd = new MP4Box(_fragment, "tfhd"))
                    {
                        // Flag 0x20: default sample flags are present, here 0, for track 1.
                        tfhd.W32(0x20);
                        tfhd.W32(1);
                        tfhd.W32(0);
                    }
                    using (var tfdt = new MP4Box(_fragment, "tfdt"))
                    {
                        // Version 1 makes the decode time a 64-bit field.
                        tfdt.W32(0x01000000);
                        tfdt.W64((ulong)_frameInfo._timestamp_inticks);
                    }
                    using (var trun = new MP4Box(_fragment, "trun"))
                    {
                        trun.W32(0x00000305);
                        trun.W32(1);
                        // Data offset from the start of moof to the first sample byte: moof is 104
                        // bytes (8 + mfhd 16 + traf 8 + tfhd 20 + tfdt 20 + trun 32) and the mdat
                        // header adds 8, giving 88 + 16 + 8 = 112. Any change to these boxes must
                        // update this sum.
                        trun.W32((int)(88 + trunExtra + 8));
                        trun.W32(_frameInfo._isKeyFrame ? 0x40 : 0);
                        trun.W32(_frameInfo._sampleDuration_inticks);
                        trun.W32(mdatLen);
                    }
                }
            }
            
            //write mdat
            var ofs = _fragment.Ofs;
            using (var mdat = new MP4Box(_fragment, "mdat"))
            {
                AddFrameToMdat(mdat, frame, _frameInfo, sei);
            }

            // Compares the filled-in mdat size with the estimate; a mismatch is only logged, and
            // trun already holds the estimate.
            var lenWritten = _fragment.ReadI32(ofs);
            if (lenWritten != mdatLen + 8)
            {
                
                Console.WriteLine($"MP4.BuildFragment()-mdat size mismatch calc {mdatLen + 8} != written {lenWritten}");
            }
            
            return _fragment.AsMemory();
        }

        public Memory<byte> AsMemory() => _fragment.AsMemory();
        public Span<byte> AsSpan() => _fragment.AsSpan();

        /// <summary>
        /// Writes the sample in this order: the inserted AUD, the inserted VPS/SPS/PPS, then the
        /// frame's NAL units with the SEI placed before one of them, each unit length-prefixed.
        /// </summary>
        private void AddFrameToMdat(MP4Box mdat, ReadOnlySpan<byte> frame, MP4FrameInfo frameInfo, List<byte>? sei)
        {
            if (frameInfo._insertAud)
            {
                mdat.Write(_codec == H26xCodec.H264 ? H264.AUD : H265.AUD);
            }

            if (frameInfo._insertSpsPps)
            {
                if (_codec == H26xCodec.H265) mdat.Write(frameInfo._vps); 
                mdat.Write(frameInfo._sps);
                mdat.Write(frameInfo._pps);
            }

            int seiNal = -1;

            if (sei != null) //inject at pos after AUD or PPS
            {
                seiNal = 0;
                if (frameInfo._nutIdx.Aud.Count > 0)
                {
                    seiNal = frameInfo._nutIdx.Aud[0] + 1;
                }
                // Checked after the AUD, so the position after the first PPS wins when both exist;
                // with neither, the SEI goes before the first NAL.
                if (frameInfo._nutIdx.Pps.Count > 0)
                {
                    seiNal = frameInfo._nutIdx.Pps[0] + 1;
                }
            }

            for(int i=0; i<frameInfo._nals.Count; i++)
            {
                if (i == seiNal)
                {
                    mdat.Write(sei);
                }
                var (offset, size) = frameInfo._nals[i];
                {
                    mdat.Write(frame.Slice(offset + 3, size - 3));
                }
            }
        }

        /// <summary>
        /// Chains the hash: the given algorithm runs over the whole buffer, which includes the
        /// previous hash and the marker string; the marker is then dropped again by Pop.
        /// </summary>
        public byte[] AppendHash(HashAlgo hasher)
        {
            // Produces a free box wrapping a hash box: the algorithm number, the length-prefixed
            // previous hash, then the length-prefixed new hash.
            using (new MP4Box(_fragment, "free"))
            {
                using var hash = new MP4Box(_fragment, "hash");
                hash.W32((uint)hasher);
                hash.Write(_lastHash);
                _fragment.Push();
                hash.Write("jdoe@example");
                // Everything in the buffer from offset 0 through the raw marker bytes is hashed,
                // so all boxes written before this call are covered.
                ReadOnlySpan<byte> data = _fragment.Buffer;
                _lastHash = hasher switch
                {
                    HashAlgo.Crc32 => Crc32.Hash(data),
                    HashAlgo.Crc64 => Crc64.Hash(data),
                    HashAlgo.MD5 => MD5.HashData(data),
                    HashAlgo.SHA256 => SHA256.HashData(data),
                    HashAlgo.SHA512 => SHA512.HashData(data),
                    HashAlgo.XxHash32 => XxHash32.Hash(data),
                    HashAlgo.XxHash64 => XxHash64.Hash(data),
                    HashAlgo.XxHash128 => XxHash128.Hash(data),
                    HashAlgo.XxHash3 => XxHash3.Hash(data),
                    _ => throw new ArgumentOutOfRangeException(nameof(hasher)),
                };
                // Drops the marker so it is not stored; the new hash overwrites its bytes.
                _fragment.Pop();
                hash.Write(_lastHash);
            }

            return _lastHash;
        }

        /// <summary>
        /// Seed for the first link of the chain, unless the prevHash constructor replaces it.
        /// </summary>
        private byte[] _lastHash = [
            0, 1, 2, 3, 4, 5, 6, 7, 8, 
            0, 1, 2, 3, 4, 5, 6, 7, 8,
            0, 1, 2, 3, 4, 5, 6, 7, 8,
            0, 1, 2, 3, 4, 5, 6, 7, 8
        ];
        
        /// <summary>
        /// Writes a uuid box: the 16 GUID bytes in Guid.ToByteArray order, then data without a
        /// length prefix. Returns a span over the whole written buffer, not just this box.
        /// </summary>
        public ReadOnlySpan<byte> AppendUUID(Guid guid, ReadOnlySpan<byte> data)
        {
            using (var uuid = new MP4Box(_fragment, "uuid"))
            {
                byte[] uuidBytes = guid.ToByteArray();
                uuid.CopyFrom(uuidBytes);
                uuid.CopyFrom(data);
            }

            return _fragment.Get();
        }
        
        public ReadOnlySpan<byte> AppendFree(ReadOnlySpan<byte> data)
        {
            using (var free = new MP4Box(_fragment, "free"))
            {
                free.CopyFrom(data);
            }
            return _fragment.Get();
        }
        
        /// <summary>
        /// A 12-byte free box holding id as a 32-bit big-endian value.
        /// </summary>
        public ReadOnlySpan<byte> AppendFree(int id)
        {
            using (var x = new MP4Box(_fragment, "free"))
            {
                x.Write(id);
            }
            return _fragment.Get();
        }
        
        /// <summary>
        /// Builds a uuid box in its own buffer rented for at least its size, e.g. 10 data bytes
        /// give 8 + 16 + 10 = 34, and returns a copy of only the written bytes.
        /// </summary>
        public static byte[] BuildUUIDBox(Guid guid, ReadOnlySpan<byte> data)
        {
            var siz = 8 + 16 + data.Length;
            var td = new Mp4FragmentData();
            td.CheckCapacity(siz,false);
            using (var uuid = new MP4Box(td, "uuid"))
            {
                byte[] uuidBytes = guid.ToByteArray();
                uuid.CopyFrom(uuidBytes);
                uuid.CopyFrom(data);
            }
            return td.Get().ToArray();
        }

        public void Dispose()
        {
        }
    }
