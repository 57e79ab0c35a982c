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

}
