/*
 * Defines the JSON shapes audit entries travel in. InnerAuditMessage is the target that
 * AuditLogEntryBase deserializes a received message into, to recover the metadata it embedded. The
 * extension method projects an entry onto the AuditLogEntry transport object.
 */
using System;
using System.Text.Json.Serialization;

namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public class InnerAuditMessage
    {
        public int hello { get; set; }

        // Matches AuditLogEntryBase timestamp/instance id shape
        public DateTimeOffset? ClientTimestamp { get; set; }
        public Guid? ClientInstanceId { get; set; }
        public AuditLogSeverity Severity { get; set; }

        public string value { get; set; } = string.Empty; 
    }

    public static class AuditLogEntryBaseExt
    {
        // Project AuditLogEntryBase into the protocol DTO
        public static AuditLogEntry ToAuditLogEntry(this AuditLogEntryBase entryBase)
        {
            // Only the id, message and timestamp are copied; Severity reaches the receiver solely
            // inside AuditJsonMessage.
            return new AuditLogEntry
            {
                ClientInstanceId = entryBase.ClientInstanceId,
                AuditJsonMessage = entryBase.AuditJsonMessage,
                ClientTimestamp = entryBase.ClientTimestamp
            };
        }
    }
}
