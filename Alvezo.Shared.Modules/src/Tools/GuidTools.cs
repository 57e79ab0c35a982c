/*
 * Creates time-ordered identifiers: version 7 UUIDs from Unix milliseconds and random bits,
 * version 8 UUIDs that add a 22-bit per-millisecond counter, and 64-bit values that pair Unix
 * seconds with a random number. The v8 path keeps _lastTimestamp and _sequenceCounter under
 * _lockObject and passes the counter to GenerateUUIDv8Internal, which splits it across both halves
 * of the id.
 */
using System.Security.Cryptography;

namespace Alvezo.Shared.Modules.Tools;

public static partial class GuidTools
{
    private static readonly object _lockObject = new object();
    private static long _lastTimestamp;
    private static int _sequenceCounter;

    private const int MAX_SEQUENCE_BITS = 22; // 22 bits = 4,194,304 values
    private const int MAX_SEQUENCE_VALUE = (1 << MAX_SEQUENCE_BITS) - 1; // 4,194,303

    public static Guid CreateVersionUUIDv7() => CreateVersionUUIDv7(DateTimeOffset.UtcNow);
    public static Guid CreateVersionUUIDv7(this DateTimeOffset timestamp)
    {
        // 48 bits for the timestamp
        ulong unixTs = (ulong)(timestamp.ToUnixTimeMilliseconds());

        // Fill the remaining bytes with random data
        Span<byte> randomBytes = stackalloc byte[10];
        RandomNumberGenerator.Fill(randomBytes);

        // sizeof(byte) is 1, so this shifts by 16. The upper 32 of the 48 timestamp bits go to the
        // first field and the lower 16 to the second, so the Guid's text form shows the timestamp
        // in order.
        var time_high = (uint)(unixTs >> (4 * (sizeof(byte) * 4)));
        var time_mid = (ushort)(unixTs & 0xFFFFuL);
        // Version nibble 7 sits above 12 random bits taken from the first two random bytes.
        var time_low_and_version = (ushort)(0x7000 |
                                            (((randomBytes[0] << (sizeof(byte) * 8)) | randomBytes[1]) & 0x0FFF));
        // The top bits 10 mark the RFC variant, and the low 6 bits are random.
        var clock_seq_hi_and_reserved = (byte)(0x80 | (randomBytes[2] & 0x3F));
        var clock_seq_low = randomBytes[3];
        var node0 = randomBytes[4];
        var node1 = randomBytes[5];
        var node2 = randomBytes[6];
        var node3 = randomBytes[7];
        var node4 = randomBytes[8];
        var node5 = randomBytes[9];

        return new Guid((int)time_high, (short)time_mid, (short)time_low_and_version, clock_seq_hi_and_reserved,
            clock_seq_low, node0, node1, node2, node3, node4, node5);
    }

    public static Guid CreateVersionUUIDv8() => CreateVersionUUIDv8(DateTimeOffset.UtcNow);

    public static Guid CreateVersionUUIDv8(DateTimeOffset timestamp)
    {
        var tsMs = timestamp.ToUnixTimeMilliseconds();
        var sequenceOverflow = false;

        lock (_lockObject)
        {
            // When the millisecond matches the last id, the counter advances; for example, three
            // ids in one millisecond get 0, 1 and 2.
            if (tsMs == _lastTimestamp)
            {
                // Past 4,194,303 the counter leaves the 22-bit range. The state is left unchanged
                // and the lock is released before waiting.
                sequenceOverflow = ++_sequenceCounter > MAX_SEQUENCE_VALUE;
            }
            else
            {
                // Any different millisecond, earlier or later, restarts the counter at 0.
                _sequenceCounter = 0;
            }

            if (!sequenceOverflow)
            {
                _lastTimestamp = tsMs;
                var sequence = _sequenceCounter;

                return GenerateUUIDv8Internal(tsMs, sequence);
            }
        }

        // Sequence overflow: wait until next millisecond
        SpinWait.SpinUntil(() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() > tsMs);
        // Runs only after an overflow, once the wall clock has passed tsMs. The retry uses the
        // current time, replacing the caller's timestamp.
        return CreateVersionUUIDv8(DateTimeOffset.UtcNow); // Recursive retry with new timestamp
    }

    public static Guid CreateVersionUUIDv8(int userParam1, long userParam2) => CreateVersionUUIDv8(DateTimeOffset.UtcNow, userParam1, userParam2);

    public static long CreateInt64Uuid32BitTimestamp() => CreateInt64Uuid32BitTimestamp(DateTimeOffset.UtcNow);

    /// <summary>
    /// The upper 32 bits hold Unix seconds and the lower 32 hold a random value from 0 to
    /// int.MaxValue - 1, so bit 31 is always 0. Values from the same second are not ordered among
    /// themselves.
    /// </summary>
    public static long CreateInt64Uuid32BitTimestamp(DateTimeOffset ts)
    {
        var ts_32 = (uint)ts.ToUnixTimeSeconds();
        var rnd_32 = (uint)RandomNumberGenerator.GetInt32(int.MaxValue);
        return (((long)ts_32)<<32) | rnd_32;
    }
 }
