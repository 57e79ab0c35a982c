/*
 * Wraps a received client entry with server-side identity and links it into a hash chain. The
 * constructor stamps the current UTC time and derives a server id from it. It then hashes the
 * client message, both ids and both timestamps together with the previous entry's hash, so each
 * hash depends on every earlier one. The client fields are read through from the wrapped entry.
 */
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Alvezo.Shared.Modules.Tools;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public class AuditLogEntryServerBase : IAuditLogEntry
    {
        readonly AuditHashChainEntry _hash;
        readonly AuditLogEntryBase _baseEntry;

        public AuditLogEntryServerBase(AuditLogEntryBase baseEntry, 
            AuditHashChainEntry previousHash, 
            AuditLogSeverity severity = AuditLogSeverity.Normal)
        {
            _baseEntry = baseEntry;
            ServerTimestamp = DateTimeOffset.UtcNow;
            ServerInstanceId = ServerTimestamp.CreateVersionUUIDv7();
            // The fields are joined without separators. Ids are 32 hex digits (format N) and
            // timestamps are invariant Unix milliseconds (1.5 s after the epoch gives "1500").
            // Checking an entry therefore means rebuilding this exact string in this order from
            // the stored ServerInstanceId and ServerTimestamp.
            string rawString = baseEntry.AuditJsonMessage +
                ServerInstanceId.ToString("N") +
                (ServerTimestamp.ToUnixTimeMilliseconds()).ToString(CultureInfo.InvariantCulture) +
                baseEntry.ClientInstanceId.ToString("N") +
                baseEntry.ClientTimestamp.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture) +
                previousHash.Hash;
            _hash = new AuditHashChainEntry(CalculateHash(rawString));
        }

        public AuditHashChainEntry Hash => _hash;
       
        public DateTimeOffset ClientTimestamp => _baseEntry.ClientTimestamp;

        public Guid ClientInstanceId => _baseEntry.ClientInstanceId;

        public Guid ServerInstanceId { get; }

        public DateTimeOffset ServerTimestamp { get; }

        public string AuditJsonMessage => _baseEntry.AuditJsonMessage;

        /// <summary>
        /// Returns 64 lowercase hex characters, the SHA-256 of the input's UTF-8 bytes, so a stored
        /// Hash can be recomputed from the same string.
        /// </summary>
        public static string CalculateHash(string input)
        {
            // 1. Convert to a byte array using UTF8 encoding
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);

            // 2. Create the SHA256 hash
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(inputBytes);

                // 3. Convert the hash byte array to a hexadecimal string
                return BitConverter.ToString(hashBytes)
                                   .Replace("-", "")
                                   .ToLowerInvariant();
            }
        }
    }
}
