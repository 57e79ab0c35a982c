// Part of the RtspClientSharp stand-in: RTP depacketizers for H.264 (RFC 6184: single NAL, STAP-A, FU-A),
// H.265 (RFC 7798: single NAL, AP, FU), JPEG (RFC 2435) and the ONVIF metadata XML track.
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace RtspClientSharp;

internal abstract class RtpTrackParser
{
    protected readonly Action<RawFrame> Emit;
    private uint? _timestamp;

    protected RtpTrackParser(Action<RawFrame> emit) => Emit = emit;

    public static RtpTrackParser? Create(SdpMedia media, RequiredTracks tracks, Action<RawFrame> emit)
    {
        var encoding = media.Encoding.ToUpperInvariant();
        if (media.Kind == "video" && tracks.HasFlag(RequiredTracks.Video))
            return encoding switch
            {
                "H264" => new H264Parser(emit, media.Fmtp.GetValueOrDefault("sprop-parameter-sets")),
                "H265" => new H265Parser(emit),
                "JPEG" => new JpegParser(emit),
                _ => null
            };
        if (media.Kind == "application" && tracks.HasFlag(RequiredTracks.Metadata) && encoding.Contains("ONVIF.METADATA"))
            return new XmlParser(emit);
        return null;
    }

    public void ProcessRtp(byte[] packet)
    {
        if (packet.Length < 12 || packet[0] >> 6 != 2) return;
        var csrcCount = packet[0] & 0x0f;
        var offset = 12 + 4 * csrcCount;
        if ((packet[0] & 0x10) != 0 && packet.Length >= offset + 4)
            offset += 4 + 4 * ((packet[offset + 2] << 8) | packet[offset + 3]);
        var end = packet.Length - ((packet[0] & 0x20) != 0 ? packet[^1] : 0);
        if (offset > end) return;
        var marker = (packet[1] & 0x80) != 0;
        var timestamp = (uint)(packet[4] << 24 | packet[5] << 16 | packet[6] << 8 | packet[7]);
        if (_timestamp != null && _timestamp != timestamp)
            Complete();
        _timestamp = timestamp;
        Process(packet.AsSpan(offset, end - offset));
        if (marker)
        {
            Complete();
            _timestamp = null;
        }
    }

    protected abstract void Process(ReadOnlySpan<byte> payload);

    /// <summary>Called at the end of a frame (marker bit or a new timestamp).</summary>
    protected abstract void Complete();

    protected static readonly byte[] StartCode = [0, 0, 0, 1];
}

internal abstract class NalParser : RtpTrackParser
{
    protected readonly MemoryStream Parameters = new();
    private readonly MemoryStream _frame = new();
    private MemoryStream? _fragment;
    private bool _key;
    protected bool ParametersFromSdp;

    protected NalParser(Action<RawFrame> emit) : base(emit) { }

    protected abstract int NalType(ReadOnlySpan<byte> nal);
    protected abstract bool IsParameterSet(int type);
    protected abstract bool IsKey(int type);
    protected abstract RawFrame Frame(bool parameters, bool key, ArraySegment<byte> data);

    protected void AddNal(ReadOnlySpan<byte> nal)
    {
        if (nal.Length == 0) return;
        var type = NalType(nal);
        var target = IsParameterSet(type) ? Parameters : _frame;
        if (target == Parameters && ParametersFromSdp)
        {
            // Parameter sets sent in band replace those the SDP announced.
            Parameters.SetLength(0);
            ParametersFromSdp = false;
        }
        target.Write(StartCode);
        target.Write(nal);
        _key |= IsKey(type);
    }

    protected void Aggregate(ReadOnlySpan<byte> units)
    {
        while (units.Length >= 2)
        {
            var size = (units[0] << 8) | units[1];
            if (units.Length < 2 + size) return;
            AddNal(units.Slice(2, size));
            units = units[(2 + size)..];
        }
    }

    protected void Fragment(bool start, bool end, ReadOnlySpan<byte> header, ReadOnlySpan<byte> data)
    {
        if (start)
        {
            _fragment = new MemoryStream();
            _fragment.Write(header);
        }
        if (_fragment == null) return;
        _fragment.Write(data);
        if (end)
        {
            AddNal(_fragment.ToArray());
            _fragment = null;
        }
    }

    protected override void Complete()
    {
        if (Parameters.Length > 0)
        {
            Emit(Frame(true, false, Parameters.ToArray()));
            Parameters.SetLength(0);
            ParametersFromSdp = false;
        }
        if (_frame.Length > 0)
            Emit(Frame(false, _key, _frame.ToArray()));
        _frame.SetLength(0);
        _key = false;
    }
}

internal class H264Parser : NalParser
{
    public H264Parser(Action<RawFrame> emit, string? spropParameterSets) : base(emit)
    {
        foreach (var set in spropParameterSets?.Split(',', StringSplitOptions.RemoveEmptyEntries) ?? [])
        {
            Parameters.Write(StartCode);
            Parameters.Write(Convert.FromBase64String(set));
            ParametersFromSdp = true;
        }
    }

    protected override int NalType(ReadOnlySpan<byte> nal) => nal[0] & 0x1f;
    protected override bool IsParameterSet(int type) => type is 7 or 8;
    protected override bool IsKey(int type) => type == 5;

    protected override RawFrame Frame(bool parameters, bool key, ArraySegment<byte> data) =>
        parameters ? new RawH264SpsPpsSegment(DateTime.UtcNow, data)
        : key ? new RawH264IFrame(DateTime.UtcNow, data)
        : new RawH264PFrame(DateTime.UtcNow, data);

    protected override void Process(ReadOnlySpan<byte> payload)
    {
        if (payload.Length < 1) return;
        var type = payload[0] & 0x1f;
        if (type is >= 1 and <= 23)
            AddNal(payload);
        else if (type == 24)
            Aggregate(payload[1..]);
        else if (type == 28 && payload.Length >= 2)
            Fragment((payload[1] & 0x80) != 0, (payload[1] & 0x40) != 0,
                [(byte)((payload[0] & 0xe0) | (payload[1] & 0x1f))], payload[2..]);
    }
}

internal class H265Parser : NalParser
{
    public H265Parser(Action<RawFrame> emit) : base(emit) { }

    protected override int NalType(ReadOnlySpan<byte> nal) => (nal[0] >> 1) & 0x3f;
    protected override bool IsParameterSet(int type) => type is 32 or 33 or 34;
    protected override bool IsKey(int type) => type is >= 16 and <= 21;

    protected override RawFrame Frame(bool parameters, bool key, ArraySegment<byte> data) =>
        parameters ? new RawH265Parameters(DateTime.UtcNow, data)
        : key ? new RawH265IFrame(DateTime.UtcNow, data)
        : new RawH265PFrame(DateTime.UtcNow, data);

    protected override void Process(ReadOnlySpan<byte> payload)
    {
        if (payload.Length < 3) return;
        var type = NalType(payload);
        if (type < 48)
            AddNal(payload);
        else if (type == 48)
            Aggregate(payload[2..]);
        else if (type == 49)
            Fragment((payload[2] & 0x80) != 0, (payload[2] & 0x40) != 0,
                [(byte)((payload[0] & 0x81) | ((payload[2] & 0x3f) << 1)), payload[1]], payload[3..]);
    }
}

internal class XmlParser : RtpTrackParser
{
    private readonly MemoryStream _xml = new();

    public XmlParser(Action<RawFrame> emit) : base(emit) { }

    protected override void Process(ReadOnlySpan<byte> payload) => _xml.Write(payload);

    protected override void Complete()
    {
        if (_xml.Length > 0)
            Emit(new RawXmlFrame(DateTime.UtcNow, _xml.ToArray()));
        _xml.SetLength(0);
    }
}
