// Part of the RtspClientSharp stand-in: RFC 2435 JPEG depacketizer; rebuilds a whole JFIF image (quantization
// tables from the Q factor or in-band, the standard Huffman tables, restart interval) from the scan data.
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace RtspClientSharp;

internal class JpegParser : RtpTrackParser
{
    private readonly MemoryStream _data = new();
    private bool _started;
    private int _type, _width, _height, _restartInterval;
    private byte[] _tables = [];

    public JpegParser(Action<RawFrame> emit) : base(emit) { }

    protected override void Process(ReadOnlySpan<byte> p)
    {
        if (p.Length < 8) return;
        var fragmentOffset = p[1] << 16 | p[2] << 8 | p[3];
        int type = p[4], q = p[5], offset = 8;
        if (type is >= 64 and <= 127)
        {
            if (p.Length < 12) return;
            _restartInterval = p[8] << 8 | p[9];
            offset += 4;
        }
        if (fragmentOffset == 0)
        {
            _data.SetLength(0);
            _started = true;
            _type = type & 0x3f;
            _width = p[6] * 8;
            _height = p[7] * 8;
            if (type < 64) _restartInterval = 0;
            if (q >= 128)
            {
                if (p.Length < offset + 4) return;
                var length = p[offset + 2] << 8 | p[offset + 3];
                _tables = p.Slice(offset + 4, Math.Min(length, p.Length - offset - 4)).ToArray();
                offset += 4 + length;
            }
            else
                _tables = MakeTables(q);
        }
        if (!_started || fragmentOffset != _data.Length || offset > p.Length)
        {
            _started = false;
            return;
        }
        _data.Write(p[offset..]);
    }

    protected override void Complete()
    {
        if (_started && _data.Length > 0)
            Emit(new RawJpegFrame(DateTime.UtcNow, BuildImage()));
        _started = false;
        _data.SetLength(0);
    }

    private byte[] BuildImage()
    {
        var o = new MemoryStream();
        void Segment(byte marker, params byte[][] parts)
        {
            var length = 2 + parts.Sum(x => x.Length);
            o.Write([0xff, marker, (byte)(length >> 8), (byte)length]);
            foreach (var part in parts) o.Write(part);
        }
        o.Write([0xff, 0xd8]);
        var tableCount = Math.Max(1, _tables.Length / 64);
        for (var i = 0; i < tableCount && _tables.Length >= 64 * (i + 1); i++)
            Segment(0xdb, [(byte)i], _tables[(64 * i)..(64 * (i + 1))]);
        var chromaTable = (byte)Math.Min(1, tableCount - 1);
        Segment(0xc0, [8, (byte)(_height >> 8), (byte)_height, (byte)(_width >> 8), (byte)_width, 3,
            1, (byte)(_type == 1 ? 0x22 : 0x21), 0, 2, 0x11, chromaTable, 3, 0x11, chromaTable]);
        if (_restartInterval > 0)
            Segment(0xdd, [(byte)(_restartInterval >> 8), (byte)_restartInterval]);
        Segment(0xc4, [0x00], DcLumaBits, DcValues, [0x10], AcLumaBits, AcLumaValues,
            [0x01], DcChromaBits, DcValues, [0x11], AcChromaBits, AcChromaValues);
        Segment(0xda, [3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0]);
        _data.Position = 0;
        _data.CopyTo(o);
        var data = _data.GetBuffer();
        if (_data.Length < 2 || data[_data.Length - 2] != 0xff || data[_data.Length - 1] != 0xd9)
            o.Write([0xff, 0xd9]);
        return o.ToArray();
    }

    private static byte[] MakeTables(int q)
    {
        var factor = Math.Clamp(q, 1, 99);
        var scale = factor < 50 ? 5000 / factor : 200 - factor * 2;
        var tables = new byte[128];
        for (var i = 0; i < 64; i++)
        {
            tables[i] = (byte)Math.Clamp((LumaQuantizer[i] * scale + 50) / 100, 1, 255);
            tables[64 + i] = (byte)Math.Clamp((ChromaQuantizer[i] * scale + 50) / 100, 1, 255);
        }
        return tables;
    }

    // Zig-zag ordered tables from RFC 2435 / ITU T.81 Annex K.
    private static readonly int[] LumaQuantizer =
    [
        16, 11, 12, 14, 12, 10, 16, 14, 13, 14, 18, 17, 16, 19, 24, 40,
        26, 24, 22, 22, 24, 49, 35, 37, 29, 40, 58, 51, 61, 60, 57, 51,
        56, 55, 64, 72, 92, 78, 64, 68, 87, 69, 55, 56, 80, 109, 81, 87,
        95, 98, 103, 104, 103, 62, 77, 113, 121, 112, 100, 120, 92, 101, 103, 99
    ];

    private static readonly int[] ChromaQuantizer =
    [
        17, 18, 18, 24, 21, 24, 47, 26, 26, 47, 99, 66, 56, 66, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
        99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99
    ];

    private static readonly byte[] DcLumaBits = [0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0];
    private static readonly byte[] DcChromaBits = [0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0];
    private static readonly byte[] DcValues = [0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11];
    private static readonly byte[] AcLumaBits = [0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d];
    private static readonly byte[] AcChromaBits = [0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77];

    private static readonly byte[] AcLumaValues =
    [
        0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
        0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
        0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
        0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
        0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
        0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
        0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
        0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
        0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
        0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
        0xf9, 0xfa
    ];

    private static readonly byte[] AcChromaValues =
    [
        0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
        0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
        0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
        0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
        0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
        0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
        0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
        0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
        0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
        0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
        0xf9, 0xfa
    ];
}
