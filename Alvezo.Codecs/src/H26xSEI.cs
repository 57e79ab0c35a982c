/*
 * Builds and reads SEI NAL units of the unregistered user data kind: NAL header, payload type 5,
 * the payload size in 255-byte steps, a 16-byte ID, the user bytes and a final 0x80 byte. Encode
 * writes this layout, optionally after a start code and a fresh AUD; TryInsert places it inside a
 * frame; TryDecode checks the same layout byte by byte and Decode turns the payload into UTF-8
 * text. Build reuses one pooled buffer per instance.
 */
using System.Buffers;
using System.Runtime.InteropServices;

#pragma warning disable CA1416  // Validate platform compatibility

namespace Alvezo.Codecs;

public class H26xSEI (H26xCodec codec)
{
    private H26xCodec _codec = codec;
    private const byte UnregistredUserData = 5;
    public const int MaxSEIDataLength = 14789;
    public const int MaxUserDataLength = MaxSEIDataLength - 16; // UUID = 16 bytes
    public static readonly Guid SelroLixXUserDataId = new("{09051970-C97C-49E7-60A8-0123456789AB}");
    private byte[] _seiBuffer = ArrayPool<byte>.Shared.Rent(MaxSEIDataLength);
    /// <summary>
    /// Encodes with no start code or AUD under the default ID; the span points into _seiBuffer and
    /// is overwritten by the next Build. Empty or oversized data gives an empty span.
    /// </summary>
    public ReadOnlySpan<byte> Build(byte[] data)
    {
        var encodedSeiData = Encode(_codec, data);
        encodedSeiData.CopyTo(_seiBuffer, 0);
        return _seiBuffer.AsSpan(0, encodedSeiData.Count);
    }

    public static bool IsSEI(H26xCodec codec, byte b)
    {
        return codec == H26xCodec.H264 ? (H264.AsNUT(b) == H264.NUT.SEI) : (H265.AsNUT(b) == H265.NUT.SEI);
    }

    public static bool TryInsert(H26xCodec codec, ReadOnlySpan<byte> frame, string data, out byte[] frameWithMeta, byte[]? userDataID = null)
    {
        userDataID ??= SelroLixXUserDataId.ToByteArray();
        frameWithMeta = [];
        // Lists NAL start offsets up to and including the first frame-start NAL, so later slices
        // are not searched.
        List<int> nals = NalUtils.NalOffsets(frame, codec);
        if (nals.Count == 0)
            return false;
        byte nutAud = codec == H26xCodec.H264 ? H264.AsByte(H264.NUT.AUD) : H265.AsByte(H265.NUT.AUD);
        int nalOfs = nals[0];
        // The type field: the low 5 bits for H.264, bits 1-6 for H.265 (as AsByte places it).
        byte nut = (byte)(frame[nalOfs + 3] & (codec == H26xCodec.H264 ? 0x1f : 0x7e));
        // If the frame does not open with an AUD, the SEI goes to offset 0 and prefix makes Encode
        // write a new AUD ahead of it; otherwise the SEI goes after the AUD, at the second NAL
        // offset or the frame end.
        bool prefix = nut != nutAud;
        int insertIndx = prefix ? 0 : (nals.Count > 1 ? nals[1] : frame.Length);
        for (int i = 0; i < nals.Count; i++)
        {
            nalOfs = nals[i];
            if ((codec == H26xCodec.H264 && H264.AsNUT(frame[nalOfs + 3]) == H264.NUT.PPS) ||
                (codec == H26xCodec.H265 && H265.AsNUT(frame[nalOfs + 3]) == H265.NUT.PPS))
            {
                // We insert at latest behind PPS
                insertIndx = i + 1 < nals.Count ? nals[i + 1] : frame.Length;
                // Placement after the first PPS overrides both cases above and writes no extra
                // AUD.
                prefix = false;
                break;
            }
        }
        // The SEI gets its own 00 00 01 start code, since it lands right in front of another NAL's
        // start code.
        var seiDataBuffer = Encode(codec, System.Text.Encoding.UTF8.GetBytes(data), true, prefix, userDataID).ToArray();
        frameWithMeta = [.. frame.Insert(seiDataBuffer, insertIndx)];
        return true;
    }
    public static List<byte> Encode(H26xCodec codec, ReadOnlySpan<byte> data, bool insStartPrefix = false, bool insAUD = false, byte[]? UserDataID = null)
    {
        // The data limit keeps data plus the 16-byte ID within MaxSEIDataLength; empty data also
        // yields an empty list.
        int length = data.Length;
        if (length == 0 || length > MaxUserDataLength)
            return [];

        // The payload size counts the 16-byte ID. Without a given ID, the default ID is written.
        UserDataID ??= SelroLixXUserDataId.ToByteArray();
        length += 16;

        List<byte> _destBuffer = [];
        if (insAUD)
        {
            if (insStartPrefix)
                _destBuffer.AddRange([0x00, 0x00, 0x00, 0x01]);
            _destBuffer.AddRange((codec == H26xCodec.H264 ? H264.AUD : H265.AUD));
        }
        if (insStartPrefix)
            _destBuffer.AddRange([0, 0, 1]);
        if (codec == H26xCodec.H264)
            _destBuffer.Add(H264.AsByte(H264.NUT.SEI));
        else
            _destBuffer.AddRange(H265.SEI);
        _destBuffer.Add(UnregistredUserData);
        // The size is coded as repeated 0xFF bytes plus a remainder below 255, e.g. 600 gives
        // FF FF 5A and 255 gives FF 00.
        if (length >= 255)
        {
            while (length >= 255)
            {
                _destBuffer.Add(0xFF);
                length -= 255;
            }
        }
        byte endOfs = (byte)(length & 0xff);
        _destBuffer.Add(endOfs);
        if (UserDataID != null)
            _destBuffer.AddRange(UserDataID);
        _destBuffer.AddRange(data.ToArray());
        // 0x80 is the RBSP stop bit followed by zero alignment bits.
        _destBuffer.Add(128);
        return [.. _destBuffer];
    }
    /// <summary>
    /// Adds one byte per full 255 of the ID-inclusive length plus a fixed three, and three more
    /// with a start code; e.g. 100 data bytes give 116 + 3 + 3 = 122.
    /// </summary>
    private static int PredSize(ReadOnlySpan<byte> data, bool insStartPrefix)
    {
        int length = data.Length;
        if (length == 0)
            return 0;
        length += 16;
        if (length > MaxSEIDataLength + 1)
            return 0;
        int size = 3;
        var i = length;
        while (i >= 255)
        {
            i -= 255;
            size++;
        }
        if (insStartPrefix)
            size += 3;
        return size + length;
    }
    public static bool TryDecode(H26xCodec codec, ReadOnlySpan<byte> sei, out Guid guid, out ReadOnlySpan<byte> unregisteredUserData)
    {
        guid = Guid.Empty;
        unregisteredUserData = [];
        int offset = 0;
        // Two or more leading zeros followed by 0x01 are accepted, so both three- and four-byte
        // start codes pass; input without zeros is read from its header.
        while (offset < sei.Length && sei[offset] == 0)
            offset++;
        if (offset > 0)
        {
            if (offset < 2 || offset >= sei.Length || sei[offset] != 1)
                return false;
            offset++;
        }
        // skip is the header length, one byte for H.264 and two for H.265, so sei[offset + skip]
        // is the payload type.
        int skip = (codec == H26xCodec.H264) ? 1 : 2;
        if ((sei.Length < offset + 3 + 16) || !IsSEI(codec, sei[offset]) || sei[offset + skip] != UnregistredUserData)
            return false;
        offset += (1 + skip);
        int length = 0;
        byte c;
        // Sums size bytes until one is below 255, e.g. FF 5A gives 345.
        do
        {
            if (offset >= sei.Length)
                return false;
            c = sei[offset++];
            length += c;
        } while (c == 255);
        if (length < 16)
            return false;
        guid = new Guid(sei.Slice(offset, 16));
        offset += 16;
        length -= 16;
        int rest = sei.Length - offset;
        // The input must end exactly with the payload and one trailing byte, which must be 0x80;
        // anything after it fails. The returned span is a view into sei.
        if (rest != (length + 1))
            return false;
        unregisteredUserData = sei.Slice(offset, rest-1);
        offset += (rest - 1);
        if (sei[offset] != 128)
            return false;
        return true;
    }
    public static (Guid id, string text) Decode(H26xCodec codec, ReadOnlySpan<byte> data)
    {
        string txt = string.Empty;
        if (TryDecode(codec, data, out Guid guid, out ReadOnlySpan<byte> unregisteredUserData))
        {
            return (guid, System.Text.Encoding.UTF8.GetString(unregisteredUserData));
        }
        return (Guid.Empty, string.Empty);
    }
}
