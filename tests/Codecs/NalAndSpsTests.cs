using System.Text;
using Alvezo.Codecs;

namespace BackEnd.Tests.Codecs;

public class NalAndSpsTests
{
    // H.265: AUD, VPS, SPS, PPS, IDR slice (first slice flag set), then the next picture's slice
    private static readonly byte[] H265Frames =
    [
        0, 0, 0, 1, 0x46, 0x01, 0x50,
        0, 0, 0, 1, 0x40, 0x01, 0x0C,
        0, 0, 0, 1, 0x42, 0x01, 0x01,
        0, 0, 0, 1, 0x44, 0x01, 0xC1,
        0, 0, 0, 1, 0x26, 0x01, 0xAF, 0x10,
        0, 0, 0, 1, 0x02, 0x01, 0xD0, 0x10,
    ];

    [Fact]
    public void SpsWrittenByTheEncoderParsesToTheCroppedSize()
    {
        var data = new H264SpsData
        {
            profile_idc = 66, level_idc = 40,
            frame_width_in_mbs_minus1 = 119, frame_height_in_map_units_minus1 = 67,
            frame_cropping_flag = true, frame_crop_bottom_offset = 4,
        };
        var sps = new H264SpsEncoder().Encode(data);

        Assert.Equal(((ushort)1920, (ushort)1080), H264SPS.Parse(sps));
        Assert.Equal((1920, 1080), H264SpsDecoder.Parse(sps).Dimension());

        // Interlaced: map units are field macroblock pairs and the vertical crop unit is 4.
        data.frame_mbs_only_flag = false;
        data.frame_height_in_map_units_minus1 = 33;
        data.frame_crop_bottom_offset = 2;
        sps = new H264SpsEncoder().Encode(data);

        Assert.Equal(((ushort)1920, (ushort)1080), H264SPS.Parse(sps));
        Assert.Equal((1920, 1080), H264SpsDecoder.Parse(sps).Dimension());
    }

    [Fact]
    public void NalWalkStopsAtTheFirstSliceOfAPicture()
    {
        Assert.Equal(6, NalUtils.NalOffsets(H265Frames).Count);
        Assert.Equal(5, NalUtils.NalOffsets(H265Frames, H26xCodec.H265).Count);
        byte[] h264 = [0, 0, 0, 1, 0x09, 0xF0, 0, 0, 0, 1, 0x65, 0x88, 0, 0, 0, 1, 0x41, 0x9A];
        Assert.Equal(2, NalUtils.NalOffsets(h264, H26xCodec.H264).Count);

        // a file's frames are read in the codec that the file holds: the IDR picture is the key frame
        var file = Path.GetTempFileName();
        File.WriteAllBytes(file, [.. H265Frames[..^8], 0, 0, 0, 1, 0x46, 0x01, 0x50, .. H265Frames[^8..]]);
        var frames = H26xFileSplitter.ReadToMemory(file);
        File.Delete(file);
        Assert.Equal([true, false], frames.Select(f => f.Item2));
    }

    [Fact]
    public void H265FrameMayEndWithANalShorterThanSixBytes()
    {
        // AUD, then end of bitstream (5 bytes with its 3-byte start code)
        byte[] frame = [0, 0, 1, 0x46, 0x01, 0x50, 0, 0, 1, 0x4A, 0x01];

        var nals = H26x.TryGetFrameNalOffsets(frame, H26xCodec.H265, out var nutIdx, out var keyframe);

        Assert.Equal(2, nals.Count);
        Assert.Equal([0], nutIdx.Aud);
        Assert.Empty(nutIdx.Slice);
        Assert.False(keyframe);
    }

    [Fact]
    public void H265SeiGoesBehindALeadingAud()
    {
        byte[] pFrame = [0, 0, 0, 1, 0x46, 0x01, 0x50, 0, 0, 0, 1, 0x02, 0x01, 0xD0, 0x10];

        Assert.True(H26xSEI.TryInsert(H26xCodec.H265, pFrame, "meta", out var withMeta));

        var nals = NalUtils.NalOffsets(withMeta);
        Assert.Equal(3, nals.Count);
        Assert.Equal(H265.NUT.AUD, H265.AsNUT(withMeta[nals[0] + 3]));
        var (id, text) = H26xSEI.Decode(H26xCodec.H265, withMeta.AsSpan(nals[1], nals[2] - nals[1]));
        Assert.Equal(H26xSEI.SelroLixXUserDataId, id);
        Assert.Equal("meta", text);
    }

    [Fact]
    public void Mp4HashChainDigestIsOfTheRecordedAlgorithm()
    {
        using var mp4 = new MP4Stream(H26xCodec.H265);
        mp4.Restart(1024);
        Assert.Equal(32, mp4.AppendHash(HashAlgo.SHA256).Length);
        Assert.Equal(4, mp4.AppendHash(HashAlgo.Crc32).Length);
    }
}
