/*
 * Holds an audit entry as plain settable properties and turns its JSON payload back into an
 * InnerAuditMessage, reading enum values written as names.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public class AuditLogEntry
    {
        /// <summary>
        /// Static and shared by every call; the string enum converter lets enum values written as
        /// names in the payload deserialize.
        /// </summary>
        static readonly JsonSerializerOptions defaultOptions = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() }
        };

        public Guid ClientInstanceId { get; set; }
        /// <summary>
        /// Defaults to empty rather than null; an empty string is not valid JSON, so
        /// GetInnerAuditMessage throws JsonException for it.
        /// </summary>
        public string AuditJsonMessage { get; set; } = string.Empty;
        public DateTimeOffset ClientTimestamp { get; set; }
        /// <summary>
        /// Throws when the JSON is the literal null; malformed JSON throws JsonException from the
        /// deserializer instead.
        /// </summary>
        public InnerAuditMessage GetInnerAuditMessage()
        {
            
            InnerAuditMessage? innerMessage = JsonSerializer.Deserialize<InnerAuditMessage>(AuditJsonMessage, defaultOptions);
            if (innerMessage == null)
            {
                throw new NullReferenceException("AuditLogEntry- failed to deserialize " + AuditJsonMessage);
            }
            return innerMessage;
        }
    }
}
