using System.Security.Cryptography;

namespace Alvezo.Shared.Modules.Tools;

public static partial class GuidTools
{
    private static readonly object _payloadSeqLock = new object();
    private static long _payloadSeqTimestamp;
    private static int _payloadSeqCounter; // 10 bits = max 1023

    private const int PAYLOAD_SEQ_BITS = 10;
    private const int PAYLOAD_SEQ_SHIFT = 64 - 14; // 50
    /// <summary>
    /// Ten set bits shifted by 50 occupy bits 50 to 59.
    /// </summary>
    private const long PAYLOAD_SEQ_MASK = 0x03FFL << PAYLOAD_SEQ_SHIFT;
    /// <summary>
    /// The low 50 bits.
    /// </summary>
    private const long PAYLOAD_DATA_MASK = 0x3_FFFF_FFFF_FFFFL;

    /// <summary>
    /// Layout: 48 bits Unix milliseconds, version 8, 12 bits of the sequence, variant 10, the
    /// sequence's other 10 bits, 52 random bits; ids of one millisecond sort by sequence.
    /// </summary>
    private static Guid GenerateUUIDv8Internal(long tsMs, int sequence)
    {
        Span<byte> bytes = stackalloc byte[16];
        RandomNumberGenerator.Fill(bytes);
        ulong hi = ((ulong)tsMs << 16) | 0x8000UL | (ulong)((sequence >> 10) & 0xFFF);
        ulong lo = (0x2UL << 62) | ((ulong)(sequence & 0x3FF) << 52) | (BitConverter.ToUInt64(bytes) & 0xF_FFFF_FFFF_FFFFUL);
        return FromHiLo(hi, lo);
    }

    /// <summary>
    /// Layout: 48 bits Unix milliseconds, version 8, the low 12 bits of userParam1, variant 10,
    /// 2 zero bits, a 10 bit per-millisecond sequence (bits 50-59), the low 50 bits of userParam2.
    /// </summary>
    public static Guid CreateVersionUUIDv8(DateTimeOffset timestamp, int userParam1, long userParam2)
    {
        var tsMs = timestamp.ToUnixTimeMilliseconds();
        long sequence;
        lock (_payloadSeqLock)
        {
            _payloadSeqCounter = tsMs == _payloadSeqTimestamp ? (_payloadSeqCounter + 1) & ((1 << PAYLOAD_SEQ_BITS) - 1) : 0;
            _payloadSeqTimestamp = tsMs;
            sequence = _payloadSeqCounter;
        }
        ulong hi = ((ulong)tsMs << 16) | 0x8000UL | (ulong)(userParam1 & 0xFFF);
        ulong lo = (0x2UL << 62) | (ulong)((sequence << PAYLOAD_SEQ_SHIFT) & PAYLOAD_SEQ_MASK) | (ulong)(userParam2 & PAYLOAD_DATA_MASK);
        return FromHiLo(hi, lo);
    }

    private static Guid FromHiLo(ulong hi, ulong lo)
    {
        Span<byte> b = stackalloc byte[16];
        System.Buffers.Binary.BinaryPrimitives.WriteUInt64BigEndian(b, hi);
        System.Buffers.Binary.BinaryPrimitives.WriteUInt64BigEndian(b[8..], lo);
        return new Guid(b, bigEndian: true);
    }

}
