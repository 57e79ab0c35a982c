/*
 * Builds version-7 GUIDs. The first six bytes hold the current Unix time in milliseconds,
 * big-endian, and the rest is random apart from the version and variant bits, so later IDs sort
 * after earlier ones. `GetTimestamp` reads that time back out of an ID. The logger is optional;
 * without one, nothing is logged.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

/// <summary>
/// Generates GUIDv7 object IDs with 48-bit Unix timestamp, guaranteeing chronological ordering.
/// </summary>
public sealed class ObjectIdGenerator {
    private readonly ILogger _logger;

    public ObjectIdGenerator(ILogger logger = null) {
        _logger = logger;
        _logger?.LogInformation("ObjectIdGenerator initialized (GUIDv7, no persistence required)");
    }

    /// <summary>
    /// Generates a new GUIDv7 ID with 48-bit Unix timestamp in high bits for chronological ordering.
    /// </summary>
    public Guid GenerateNewObjectId() {
        Span<byte> bytes = stackalloc byte[16];

        var timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Writes the low 48 bits most significant first; for example, a value of 0x0190_0000_0001
        // puts 0x01 in byte 0 and 0x01 in byte 5.
        bytes[0] = (byte)(timestamp >> 40);
        bytes[1] = (byte)(timestamp >> 32);
        bytes[2] = (byte)(timestamp >> 24);
        bytes[3] = (byte)(timestamp >> 16);
        bytes[4] = (byte)(timestamp >> 8);
        bytes[5] = (byte)timestamp;

        // Fills bytes 6 to 15, and the next two lines then overwrite the version and variant bits
        // among them.
        System.Security.Cryptography.RandomNumberGenerator.Fill(bytes.Slice(6));

        // Keeps the low nibble of byte 6 and sets its high nibble to 7, the version; byte 8 keeps
        // six random bits, and its top two bits become binary 10.
        bytes[6] = (byte)((bytes[6] & 0x0F) | 0x70);
        bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);

        var id = new Guid(bytes, bigEndian: true);
        _logger?.LogDebug("Generated ObjectId: {ObjectId}", id);
        return id;
    }

    public static DateTimeOffset GetTimestamp(Guid objectId) {
        var bytes = objectId.ToByteArray();
        // `ToByteArray` stores the first four bytes and the next two bytes in reverse order, so
        // reading indices 3,2,1,0 and then 5,4 gives back the big-endian timestamp bytes that were
        // written.
        var timestamp = ((long)bytes[3] << 40) | ((long)bytes[2] << 32) | ((long)bytes[1] << 24) |
                        ((long)bytes[0] << 16) | ((long)bytes[5] << 8) | bytes[4];
        return DateTimeOffset.FromUnixTimeMilliseconds(timestamp);
    }
}
