/*
 * Converts a Guid to and from a 16-byte array with its first three fields in big-endian order.
 * Guid.ToByteArray stores those fields little-endian, so ToSqliteBytes reverses bytes 0-3, 4-5 and
 * 6-7 and copies bytes 8-15 unchanged. FromSqliteBytes applies the same swap before building the
 * Guid, which makes the two methods inverses.
 */
using System;
namespace Alvezo.Shared.Modules.Tools;
public static class GuidSqliteExtensions
{
    public static byte[] ToSqliteBytes(this Guid guid)
    {
        byte[] src = guid.ToByteArray();
        byte[] dst = new byte[16];
        // reorder first three components (Data1, Data2, Data3)
        // leave the rest
        dst[0] = src[3];
        dst[1] = src[2];
        dst[2] = src[1];
        dst[3] = src[0];
        dst[4] = src[5];
        dst[5] = src[4];
        dst[6] = src[7];
        dst[7] = src[6];
        Buffer.BlockCopy(src, 8, dst, 8, 8);

        return dst;
    }

    /// <summary>
    /// rfcBytes must hold at least 16 bytes; only the first 16 are read.
    /// </summary>
    public static Guid FromSqliteBytes(byte[] rfcBytes)
    {
        byte[] src = new byte[16];
        src[0] = rfcBytes[3];
        src[1] = rfcBytes[2];
        src[2] = rfcBytes[1];
        src[3] = rfcBytes[0];
        src[4] = rfcBytes[5];
        src[5] = rfcBytes[4];
        src[6] = rfcBytes[7];
        src[7] = rfcBytes[6];
        Buffer.BlockCopy(rfcBytes, 8, src, 8, 8);

        return new Guid(src);
    }
}
