using System.Text;
using Alvezo.Codecs;

namespace BackEnd.Tests.Codecs;

public class SeiTests
{
    // start code + AUD, SPS, PPS and an IDR slice header, enough for the NAL walk
    private static readonly byte[] H264Frame =
    [
        0, 0, 0, 1, 0x09, 0xF0,
        0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E,
        0, 0, 0, 1, 0x68, 0xCE, 0x38, 0x80,
        0, 0, 0, 1, 0x65, 0x88, 0x84, 0x00,
    ];

    [Fact]
    public void EncodedUserDataDecodesToTheSameIdAndText()
    {
        var id = Guid.NewGuid();
        // the second payload sizes to 255 with its ID, which needs a size byte after the 0xFF
        foreach (var payload in new[] { "hello sei", new string('x', 255 - 16) })
        {
            var sei = H26xSEI.Encode(H26xCodec.H264, Encoding.UTF8.GetBytes(payload), insStartPrefix: true, UserDataID: id.ToByteArray());

            var (decodedId, text) = H26xSEI.Decode(H26xCodec.H264, sei.ToArray());

            Assert.Equal(id, decodedId);
            Assert.Equal(payload, text);
        }
        // built without an ID, the SEI carries the default one
        Assert.Equal((H26xSEI.SelroLixXUserDataId, "hello sei"), H26xSEI.Decode(H26xCodec.H264, new H26xSEI(H26xCodec.H264).Build(Encoding.UTF8.GetBytes("hello sei"))));
    }

    [Fact]
    public void InsertPutsTheSeiBehindThePps()
    {
        Assert.True(H26xSEI.TryInsert(H26xCodec.H264, H264Frame, "meta", out var withMeta));

        var nals = NalUtils.NalOffsets(withMeta);
        Assert.Equal(5, nals.Count);
        var seiStart = nals[3];
        var (id, text) = H26xSEI.Decode(H26xCodec.H264, withMeta.AsSpan(seiStart, nals[4] - seiStart));
        Assert.Equal(H26xSEI.SelroLixXUserDataId, id);
        Assert.Equal("meta", text);
    }

    [Fact]
    public void UserDataOverTheLimitIsNotEncoded()
    {
        Assert.Empty(H26xSEI.Encode(H26xCodec.H264, new byte[H26xSEI.MaxUserDataLength + 1]));
    }
}
