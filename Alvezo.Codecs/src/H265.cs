/*
 * Holds the H.265 NAL unit type codes and helpers that move a type into and out of the first NAL
 * header byte, classify slice types, and turn a list of start code positions into frame start
 * offsets. The type sits in bits 1-6 of the first header byte, so AsNUT and AsByte shift by one.
 * FrameStartOfsFromNalPostions expects each position to point at a three-byte 00 00 01 start code,
 * reading the header at +3 and the first slice byte at +5.
 */
using System.Security.Cryptography;

namespace Alvezo.Codecs;

public class H265
{
    /// <summary>
    /// Prebuilt NAL bytes without start code: the shifted type byte, then 0x01 as the second header
    /// byte (layer 0, temporal id plus one equal to 1); the AUD carries one more payload byte.
    /// </summary>
    public static readonly byte[] AUD = [AsByte(NUT.AUD), 0x01, 0b1111_0000];
    public static readonly byte[] SEI = [AsByte(H265.NUT.SEI), 0x01];
    
    /// <summary>
    /// Network Abstraction Layer Unit Type 
    ///  -> https://www.itu.int/rec/T-REC-H.265 (page 85)
    /// </summary>
    public enum NUT
    {
        TRAIL_N = 0b000000,
        TRAIL_R = 0b000001,
        TSA_N = 0b000010,
        TSA_R = 0b000011,
        STSA_N = 0b000100,
        STSA_R = 0b000101,
        RADL_N = 0b000110,
        RADL_R = 0b000111,
        RASL_N = 0b001000,
        RASL_R = 0b001001,
        RSV_VCL_N10 = 0b001010,
        RSV_VCL_N12 = 0b001100,
        RSV_VCL_N14 = 0b001110,
        BLA_W_LP = 0b010000,    // 16  0x10
        BLA_W_RADL = 0b010001,  // 17
        BLA_N_LP = 0b010010,    // 18
        IDR_W_RADL = 0b010011,  // 19
        IDR_N_LP = 0b010100,    // 20
        CRA = 0b010101,         // 21
        IRAP_VCL22 = 0b010110,  // 22
        IRAP_VCL23 = 0b010111,  // 23
        VPS = 0b100000,         // 32
        SPS = 0b100001,         // 33
        PPS = 0b100010,         // 34
        AUD = 0b100011,         // 35
        EOS = 0b100100,         // 36
        EOB = 0b100101,         // 37
        FD = 0b100110,          // 38
        SEI = 0b100111,         // 39
        SUFF_SEI = 0b101000,    // 40
        RSV_NVCL41 = 0b101001,  // 41
        RSV_NVCL44 = 0b101100,  // 44
        RSV_NVCL45 = 0b101101,  // 45
        RSV_NVCL47 = 0b101111,  // 47
        UNSPEC48 = 0b110000,    //	48
        UNSPEC55 = 0b110111,    //	55
        UNSPEC56 = 0b111000,    //	56
        UNSPEC63 = 0b111111,    //	63
        UNKNOWN = 0b1000000,    // 64
        
        FIND_ANY = 255,
        /// <summary>
        /// Not a type code: the six-bit mask AsNUT applies after the shift.
        /// </summary>
        NUT_MASK = 0x3F,
    }

    /// <summary>
    /// Key frames here are types 16 to 21 (BLA, IDR, CRA); the reserved IRAP types 22 and 23 are
    /// not included.
    /// </summary>
    public static bool IsKeyFrame(NUT nut) => nut is (>= NUT.BLA_W_LP and <= NUT.CRA);
    /// <summary>
    /// Covers every type from 0 to 9, so trailing, sub-layer and leading pictures all count.
    /// </summary>
    public static bool IsPFrame(NUT nut) => nut <= NUT.RASL_R;
    public static bool IsFirst_slice_segment_in_pic_flag(byte b) => ((b >> 7) > 0);
    public static bool IsFrameStart(NUT nut, byte sliceByte2) => (IsPFrame(nut) || IsKeyFrame(nut)) && IsFirst_slice_segment_in_pic_flag(sliceByte2);
    /// <summary>
    /// E.g. header byte 0x40 gives (0x40 &gt;&gt; 1) &amp; 0x3F = 32, VPS; AsByte(VPS) gives 0x40
    /// back.
    /// </summary>
    public static NUT AsNUT(byte value) => (NUT)((value >> 1) & (byte)NUT.NUT_MASK);
    public static byte AsByte(NUT nut) => (byte)((byte)nut<<1);
    public static List<int> FrameStartOfsFromNalPostions(ReadOnlySpan<byte> data, List<int> nals)
    {
        List<int> framesOfs = [];
        bool audFound = false;
        int vpsIndx = -1, spsIndx = -1, ppsIndx = -1;
        foreach (var nal in nals)
        {
            NUT nut = AsNUT(data[nal + 3]);
            switch (nut)
            {
                case NUT.VPS:
                    vpsIndx = nal; 
                    break;
                case NUT.SPS:
                    spsIndx = nal;
                    break;
                case NUT.PPS:
                    ppsIndx = nal;
                    break;
                // Once an AUD has been seen, audFound stays set, so from then on only AUDs mark
                // frames and slices add nothing.
                case NUT.AUD:
                    framesOfs.Add(nal); 
                    audFound = true;
                    break;
                default:
                    if (nal + 5 >= data.Length)
                        break;
                    if (IsFrameStart(nut, data[nal + 5]))
                    {
                        bool isIDR = IsKeyFrame(nut);
                        // A key frame is reported at the latest VPS offset so its parameter sets
                        // fall inside the frame; if VPS, SPS or PPS has not been seen since the
                        // last reported frame, the slice's own offset is used instead.
                        if (isIDR)
                        {
                            if (vpsIndx < 0 || spsIndx < 0 || ppsIndx < 0)
                            {
                                Console.WriteLine($"IDR without sps/pps found @{nal}");
                                vpsIndx = nal;
                            }
                        }
                        if (!audFound)
                        {
                            framesOfs.Add(isIDR ? vpsIndx : nal);
                            // After the reset the next key frame needs fresh parameter sets of its
                            // own.
                            ppsIndx = spsIndx = vpsIndx = -1;
                        }
                    }
                    break;
            }
        }
        return framesOfs;
    }
}
