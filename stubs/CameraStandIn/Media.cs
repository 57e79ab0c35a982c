// Part of the camera stand-in: the media it serves, made in code. A 64x48 H.264 clip (Baseline: SPS, PPS, one IDR
// of I_PCM macroblocks, then P frames of skipped macroblocks), a grey 64x48 snapshot JPEG and ONVIF metadata XML.
using System.Text;

namespace CameraStandIn;

public static class Media
{
    public const int ClipFrames = 10;
    public const int FramesPerSecond = 10;
    private const int WidthMbs = 4, HeightMbs = 3;

    public static byte[] Sps() => Nal(0x67, w =>
    {
        w.Bits(8, 66); w.Bits(8, 0xc0); w.Bits(8, 30);
        w.Ue(0); w.Ue(0); w.Ue(2); w.Ue(1); w.Bit(0);
        w.Ue(WidthMbs - 1); w.Ue(HeightMbs - 1);
        w.Bit(1); w.Bit(1); w.Bit(0); w.Bit(0);
    });

    public static byte[] Pps() => Nal(0x68, w =>
    {
        w.Ue(0); w.Ue(0); w.Bit(0); w.Bit(0); w.Ue(0); w.Ue(0); w.Ue(0); w.Bit(0); w.Bits(2, 0);
        w.Se(0); w.Se(0); w.Se(0); w.Bit(1); w.Bit(0); w.Bit(0);
    });

    /// <summary>Frame <paramref name="index"/> of the clip (0 is the IDR) as one NAL unit without start code.</summary>
    public static byte[] Frame(int index, int loop) => index == 0
        ? Nal(0x65, w =>
        {
            w.Ue(0); w.Ue(7); w.Ue(0); w.Bits(4, 0); w.Ue((uint)(loop % 2));
            w.Bit(0); w.Bit(0); w.Se(0); w.Ue(1);
            for (var mb = 0; mb < WidthMbs * HeightMbs; mb++)
            {
                w.Ue(25);
                w.AlignZero();
                for (var i = 0; i < 256; i++) w.Bits(8, (uint)(40 + mb * 12 + (i % 16) * 4 + loop % 3 * 20));
                for (var i = 0; i < 128; i++) w.Bits(8, (uint)(i < 64 ? 110 : 150));
            }
        })
        : Nal(0x41, w =>
        {
            w.Ue(0); w.Ue(5); w.Ue(0); w.Bits(4, (uint)(index % 16));
            w.Bit(0); w.Bit(0); w.Bit(0); w.Se(0); w.Ue(1);
            w.Ue(WidthMbs * HeightMbs);
        });

    private static byte[] Nal(byte header, Action<BitWriter> body)
    {
        var w = new BitWriter();
        body(w);
        w.Bit(1);
        w.AlignZero();
        var nal = new List<byte> { header };
        var zeros = 0;
        foreach (var b in w.Bytes)
        {
            if (zeros >= 2 && b <= 3)
            {
                nal.Add(3);
                zeros = 0;
            }
            nal.Add(b);
            zeros = b == 0 ? zeros + 1 : 0;
        }
        return nal.ToArray();
    }

    private class BitWriter
    {
        public readonly List<byte> Bytes = new();
        private int _bit = 8;

        public void Bit(int b)
        {
            if (_bit == 8) { Bytes.Add(0); _bit = 0; }
            if (b != 0) Bytes[^1] |= (byte)(0x80 >> _bit);
            _bit++;
        }

        public void Bits(int n, uint v)
        {
            for (var i = n - 1; i >= 0; i--) Bit((int)(v >> i) & 1);
        }

        public void Ue(uint v)
        {
            var len = 32 - System.Numerics.BitOperations.LeadingZeroCount(v + 1);
            Bits(len - 1, 0);
            Bits(len, v + 1);
        }

        public void Se(int v) => Ue(v <= 0 ? (uint)(-2 * v) : (uint)(2 * v - 1));

        public void AlignZero()
        {
            while (_bit != 8) Bit(0);
        }
    }

    /// <summary>A grey 64x48 baseline JPEG (4:2:0) with one-code Huffman tables: every block is DC 0 and EOB.</summary>
    public static byte[] Snapshot()
    {
        var o = new MemoryStream();
        void Segment(byte marker, params byte[] data)
        {
            o.Write([0xff, marker, (byte)((data.Length + 2) >> 8), (byte)(data.Length + 2)]);
            o.Write(data);
        }
        o.Write([0xff, 0xd8]);
        Segment(0xdb, [0, .. Enumerable.Repeat((byte)16, 64), 1, .. Enumerable.Repeat((byte)17, 64)]);
        Segment(0xc0, [8, 0, 48, 0, 64, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1]);
        byte[] oneCode = [1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0];
        Segment(0xc4, [0x00, .. oneCode, 0x10, .. oneCode, 0x01, .. oneCode, 0x11, .. oneCode]);
        Segment(0xda, [3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0]);
        o.Write(new byte[18]); // 12 MCUs x 6 blocks x 2 bits
        o.Write([0xff, 0xd9]);
        return o.ToArray();
    }

    /// <summary>Document <paramref name="n"/> of one a second: a person walks through the picture in 10 s (a new object id
    /// each time), then the scene stays empty for 15 s, so the tracker sees its objects end.</summary>
    public static string MetadataXml(bool inputState, int n)
    {
        var now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        var objectX = n % 25;
        var person = objectX >= 10 ? "" :
            $"<tt:Object ObjectId=\"{n / 25 + 1}\"><tt:Appearance><tt:Shape>" +
            $"<tt:BoundingBox left=\"{objectX / 10.0 - 0.5:0.0}\" top=\"0.5\" right=\"{objectX / 10.0:0.0}\" bottom=\"0.0\"/>" +
            "<tt:CenterOfGravity x=\"0.0\" y=\"0.25\"/></tt:Shape><tt:Class><tt:Type Likelihood=\"0.9\">Human</tt:Type></tt:Class>" +
            "</tt:Appearance></tt:Object>";
        return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\" " +
            "xmlns:tns1=\"http://www.onvif.org/ver10/topics\">" +
            $"<tt:VideoAnalytics><tt:Frame UtcTime=\"{now}\" Source=\"VideoSource_1\">{person}</tt:Frame></tt:VideoAnalytics>" +
            "<tt:Event><wsnt:NotificationMessage><wsnt:Topic Dialect=\"http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet\">" +
            "tns1:Device/Trigger/DigitalInput</wsnt:Topic><wsnt:Message>" + InputMessage(inputState, "Changed") +
            "</wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>\n";
    }

    public static string InputMessage(bool state, string operation) =>
        $"<tt:Message xmlns:tt=\"http://www.onvif.org/ver10/schema\" UtcTime=\"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ}\" PropertyOperation=\"{operation}\">" +
        "<tt:Source><tt:SimpleItem Name=\"InputToken\" Value=\"DigitalInput_1\"/></tt:Source>" +
        $"<tt:Data><tt:SimpleItem Name=\"LogicalState\" Value=\"{(state ? "true" : "false")}\"/></tt:Data></tt:Message>";

    public static byte[] Utf8(string s) => Encoding.UTF8.GetBytes(s);
}
