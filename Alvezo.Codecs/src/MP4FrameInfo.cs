/*
 * Holds what one H.264 or H.265 frame contributes to the MP4 output: its NAL list, key-frame flag,
 * timing in ticks, the parameter sets and the picture size. Update refills it from each frame, and
 * MP4Stream reads the fields to build moov, moof and mdat; because this is a struct, only the
 * instance Update is called on is changed.
 */
using System.Collections.Generic;
using System.Runtime.Intrinsics.Arm;
using System.Runtime.InteropServices.Marshalling;

namespace Alvezo.Codecs;

public struct MP4FrameInfo
{
    private readonly H26xCodec _codec;
    public readonly int _timescale;

    public int _sampleDuration_inticks = 0;
    public long _timestamp_inticks = 0;

    public List<(int offset, int size)> _nals = [];
    public NutIndicies _nutIdx = new();

    public bool _isKeyFrame = false;
    public bool _insertAud = false, _insertSpsPps = false;

    public byte[] _vps = [], _sps = [], _pps = [];
    public ushort _width = 0, _height = 0;

    private readonly HEVC.Sequence_parameter_set _hevcSps = new();

    public MP4FrameInfo(H26xCodec codec, int timescale)
    {
        _codec = codec;
        _timescale = timescale;
    }

    public bool Update(ReadOnlySpan<byte> frame, long timestamp, int duration)
    {
        // Input times are milliseconds and are converted to ticks of _timescale here.
        _sampleDuration_inticks = (int)MP4.MillisToTicks(duration, _timescale);
        _timestamp_inticks = MP4.MillisToTicks(timestamp, _timescale);

        _nals = H26x.TryGetFrameNalOffsets(frame, _codec, out _nutIdx, out _isKeyFrame);
        var audOfs = _nutIdx.Aud.Count > 0 ? _nutIdx.Aud[0] : -1;
        var vpsOfs = _nutIdx.Vps.Count > 0 ? _nutIdx.Vps[0] : -1;
        var spsOfs = _nutIdx.Sps.Count > 0 ? _nutIdx.Sps[0] : -1;
        var ppsOfs = _nutIdx.Pps.Count > 0 ? _nutIdx.Pps[0] : -1;
        // An access unit delimiter is added to the output only when the frame has none; parameter
        // sets are added only for key frames that carry no SPS.
        _insertAud = _nutIdx.Aud.Count == 0;
        _insertSpsPps = _isKeyFrame && _nutIdx.Sps.Count == 0;

        // Returns before the parameter sets are replaced, so those from an earlier frame stay in
        // use; the timing, NAL list and flags above are already updated. H.265 also needs a VPS.
        if (_nutIdx.Sps.Count == 0 || _nutIdx.Pps.Count == 0 || (_codec == H26xCodec.H265 && _nutIdx.Vps.Count == 0))
        {
            return false;
        }

        if (_nutIdx.Vps.Count > 0)
        {
            // The first three bytes of each NAL entry are dropped.
            _vps = frame.Slice(_nals[vpsOfs].offset + 3, _nals[vpsOfs].size - 3).ToArray();
        }
        _sps = frame.Slice(_nals[spsOfs].offset + 3, _nals[spsOfs].size - 3).ToArray();
        _pps = frame.Slice(_nals[ppsOfs].offset + 3, _nals[ppsOfs].size - 3).ToArray();

        (_width, _height) = _codec switch
        {
            H26xCodec.H264 => H264SPS.Parse(_sps),
            _ => _hevcSps.ParseSize(_sps)
        };
        
        return true;
    }
}
