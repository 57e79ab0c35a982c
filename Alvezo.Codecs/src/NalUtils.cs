/*
 * Finds 00 00 01 start codes with a plain loop and two pointer loops, while two vector searches
 * look for a caller-given four-byte marker. NalOffsets lists start code positions with
 * FindNextNalFast, optionally stopping at the first NAL that begins a frame.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics;
using System.Runtime.Intrinsics.X86;

namespace Alvezo.Codecs;

#pragma warning disable CA1416 // Validate platform compatibility
public class NalUtils
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int FindNextNal(byte[] data)
    {
        // A four-byte code 00 00 00 01 is found at its second zero, so index + 3 is the header
        // byte.
        for (int i = 0; i < data.Length-2; i++)
        {
            if (data[i] == 0 && data[i+1] == 0 && data[i+2] == 1)
                return i;
        }
        return -1;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe int FindNextNalUnsafeUShort(byte[] data)
    {
        fixed (byte* src = data)
        {
            byte* pSrc = src;
            for (int i = 0; i < data.Length-3; i++)
            {
                // The ushort is zero only when both bytes are zero, whatever the byte order; start
                // positions 0 to Length-4 are checked.
                if (*((ushort*)pSrc) == 0 && pSrc[2] == 1)
                    return i;
                pSrc++;
            }
        }
        return -1;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int FindNextNalFast(byte[] data)
    {
        return FindNextNalFast(data.AsSpan());
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe int FindNextNalFast(ReadOnlySpan<byte> data)
    {
        // The span must hold at least one byte because &data[0] is taken; NalOffsets only calls
        // with more than three.
        fixed (byte* src = &data[0])
        {
            byte* pSrc = src;
            byte* strt = src;
            // With 8 bytes, p takes 0 and 2, so start codes at positions 0 to 3 are found.
            byte* end = pSrc + data.Length - 4;
            while (pSrc < end)
            {
                // Read in little-endian order, the low three bytes are positions p..p+2 and the
                // high three p+1..p+3, so the two masks test two start positions per step of two.
                // E.g. 00 00 00 01 at p matches the second mask and returns p + 1.
                uint v = *(uint*)pSrc;
                if ((v & 0x00ffffff) == 0x00010000)
                    return (int)(pSrc - strt); // NAL normal
                if ((v & 0xffffff00) == 0x01000000)
                    return (int)(pSrc - strt) + 1; // start code at odd offset
                pSrc += 2;
            }
        }
        return -1;
    }
    public static unsafe int FindNextNalSse41(byte[] data, int marker)
    {
        if (!Bmi1.IsSupported)
            return 0;

        if (!Sse41.IsSupported)
            return 0;

        // Each block loads 16 bytes, so the last block must start 16 bytes before the end, e.g.
        // 21 bytes give blocks at 0 only. The trailing remainder is not scanned.
        var maxIndex = data.Length - 15;

        var nulls = Vector128.Create((short)0x00);
        var markers = Vector128.AsByte(Vector128.CreateScalar(marker));

        fixed (byte* pIn = data)
        {
            // With control 0, MultipleSumAbsoluteDifferences puts in lane k the sum of absolute
            // differences between bytes k..k+3 and the four low bytes of marker; block2 lane k is
            // byte k+3 widened, and a zero difference marks a hit at i + k. Eight windows per load
            // give the step of 8.
            for (var i = 0; i < maxIndex; i += 8)
            {
                var block = Vector128.AsInt16(Sse2.LoadVector128(pIn + i));
                var block2 = Sse2.ShiftRightLogical128BitLane(block, 3);
                block2 = Sse41.ConvertToVector128Int16(Vector128.AsByte(block2));
                block = Vector128.AsInt16(Sse41.MultipleSumAbsoluteDifferences(Vector128.AsByte(block), markers, 0));
                block = Sse2.Subtract(block, block2);

                {
                    var rslt = Sse2.CompareEqual(block, nulls);
                    var result = !Sse41.TestC(Vector128.AsUInt16(nulls), Vector128.AsUInt16(rslt));
                    if (result)
                    {
                        // MoveMask gives two bits per 16-bit lane, so the trailing zero count
                        // halved is the first matching lane.
                        var comparisonResult = Sse2.MoveMask(Vector128.AsByte(rslt));
                        var index = Bmi1.TrailingZeroCount((uint)comparisonResult);
                        index >>= 1;
                        return i + (int)index;
                    }
                }
            }
        }
        return -1;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Vector256<byte> LSR256(Vector256<byte> src)
    {
        Vector256<byte> k = Avx2.Permute2x128(src, src, 0x81);
        return Avx2.AlignRight(k, src, 8);
    }

    public static unsafe int FindNextNalAvx2(byte[] data, int marker)
    {
        // Each block loads 32 bytes, so the last block must start 32 bytes before the end.
        var maxIndex = data.Length - 31;

        var nulls = Vector256.Create((short)0x00);
        var markers = Vector256.AsByte(Vector256.CreateScalar(marker));

        fixed (byte* pIn = data)
        {
            for (var i = 0; i < maxIndex; i += 16)
            {
                var block = Vector256.AsInt16(Avx.LoadVector256(pIn + i));  // load 32 bytes

                // reorder upper block and shift left 3 bytes
                var k = Avx2.Permute2x128(block, block, 0x81); // aux = (upper, lower)
                var blkLt = Avx2.AlignRight(k, block, 3);
                // Lane k now holds block byte k+3 for k = 0..15, with the bytes past the 128-bit
                // boundary taken from the upper half.
                blkLt = Avx2.ConvertToVector256Int16(Vector128.AsByte(Vector256.GetLower(blkLt)));
                var blkLow = Vector128.AsByte(Vector256.GetLower(block));
                // blkHigh is bytes 8..23, so the second sum covers windows 8..15 and the step of
                // 16 covers both halves.
                var blkHigh = Vector256.GetLower(LSR256(Vector256.AsByte(block)));

                var byteSearchLow = Vector128.AsInt16(Sse41.MultipleSumAbsoluteDifferences(blkLow, Vector256.GetLower(markers), 0));
                var byteSearchHigh = Vector128.AsInt16(Sse41.MultipleSumAbsoluteDifferences(blkHigh, Vector256.GetLower(markers), 0));
                var byteSearch = Vector256.Create(byteSearchLow, byteSearchHigh);
                block = Avx2.Subtract(byteSearch, blkLt);

                {
                    var rslt = Avx2.CompareEqual(block, nulls);
                    var result = !Avx.TestC(Vector256.AsUInt16(nulls), Vector256.AsUInt16(rslt));
                    if (result)
                    {
                        var comparisonResult = Avx2.MoveMask(Vector256.AsByte(rslt));
                        var index = Bmi1.TrailingZeroCount((uint)comparisonResult);
                        index >>= 1;
                        return i + (int)index;
                    }
                }
            }
        }
        return -1;
    }
    public static List<int> NalOffsets(ReadOnlySpan<byte> data, H26xCodec stopOnFrameStart = H26xCodec.Unknown)
    {
        List<int> offsets = [];
        int offset = 0;
        while (data.Length > 3)
        {
            var x = FindNextNalFast(data);
            if (x == -1)
                break;
            // x is relative to the remaining slice, so offset turns it into a position in the
            // original data; a frame-start NAL is still added before the loop stops.
            offsets.Add(offset + x);
            if (stopOnFrameStart == H26xCodec.H264)
            {
                // x is the start code position; the NAL header follows its three bytes.
                var nut = H264.AsNUT(data[x + 3]);
                if (H264.IsFrameStart(nut))
                    break;
            }
            if (stopOnFrameStart == H26xCodec.H265)
            {
                // Two header bytes, then the first slice byte.
                var nut = H265.AsNUT(data[x + 3]);
                if (x + 5 < data.Length && H265.IsFrameStart(nut, data[x + 5]))
                    break;
            }
            // Skipping x + 3 bytes moves past the start code, so the next search cannot find the
            // same one.
            data = data.Slice(x + 3);
            offset += (x + 3);
        }
        return offsets;
    }
    public static List<int> NalOffsets(byte[] data, H26xCodec stopOnFrameStart = H26xCodec.Unknown)
    {
        return NalOffsets(data.AsSpan(), stopOnFrameStart);
    }
}
#pragma warning restore CA1416 // Validate platform compatibility
