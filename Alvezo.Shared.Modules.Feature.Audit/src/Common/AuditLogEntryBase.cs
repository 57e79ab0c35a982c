/*
 * Builds a client-side audit entry whose JSON message carries its own metadata. The local
 * constructors stamp the current UTC time and take an id from CreateVersionUUIDv7 on that time.
 * They then serialize either key/value pairs or an object, adding ClientTimestamp,
 * ClientInstanceId and Severity to the JSON. The AuditLogEntry constructor reverses this: it reads
 * those fields back through InnerAuditMessage and keeps the message text unchanged.
 */
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Alvezo.Shared.Modules.Tools;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;

namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public class AuditLogEntryBase : IAuditLogEntry
    {
        public Guid ClientInstanceId => _id;

        public string AuditJsonMessage => _jsonMessage;

        public DateTimeOffset ClientTimestamp => _timestamp;

        public AuditLogSeverity Severity => _severity;


        readonly string _jsonMessage;
        readonly Guid _id;
        readonly DateTimeOffset _timestamp;
        readonly AuditLogSeverity _severity;

        /// <summary>
        /// Enums are written and read as their names, so Severity appears in messages as text such
        /// as "Critical".
        /// </summary>
        readonly JsonSerializerOptions defaultOptions = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter() }
        };

        public AuditLogEntryBase(AuditLogEntry entry)
        {
            // A message that is the JSON literal null gives a null inner, so every field below
            // falls back to the transport values or to Normal.
            InnerAuditMessage? inner = JsonSerializer.Deserialize<InnerAuditMessage>(entry.AuditJsonMessage, defaultOptions);
            // The Normal fallback applies only when inner is null; a parsed object without
            // Severity keeps the enum default, Verbose.
            _severity = inner?.Severity ?? AuditLogSeverity.Normal;
            _timestamp = inner?.ClientTimestamp ?? entry.ClientTimestamp;
            _id = inner?.ClientInstanceId ?? entry.ClientInstanceId;
            // The received text is kept verbatim, so a server hash built from AuditJsonMessage
            // covers exactly what arrived.
            _jsonMessage = entry.AuditJsonMessage;
        }

        private string SerializeParametersToJson(params (string key, object? value)[] parameters)
        {
            // Empty or null parameters still get the metadata, since Severity travels only here.
            parameters ??= [];
            IDictionary<string, object?> dynamicObject = new ExpandoObject();
            foreach (var (key, value) in parameters)
            {
                // A repeated key overwrites the earlier value, and keys named like the three
                // metadata fields are overwritten just below.
                dynamicObject[key] = value;
            }
            // Manually add metadata to ensure they are present
            dynamicObject["ClientTimestamp"] = _timestamp;
            dynamicObject["ClientInstanceId"] = _id;
            dynamicObject["Severity"] = _severity;
            // Serialize the ExpandoObject to a JSON string
            return JsonSerializer.Serialize(dynamicObject, defaultOptions);
        }

        public AuditLogEntryBase(AuditLogSeverity severity, params (string key, object? value)[] parameters)
        {
            _severity = severity;
            _timestamp = DateTimeOffset.UtcNow;
            // The id is derived from the same timestamp stored above, so both describe one
            // instant.
            _id = _timestamp.CreateVersionUUIDv7();
            _jsonMessage = SerializeParametersToJson(parameters);
        }

        public AuditLogEntryBase(AuditLogSeverity severity, object jsonSerializableObject)
        {
            _severity = severity;
            _timestamp = DateTimeOffset.UtcNow;           
            _id = _timestamp.CreateVersionUUIDv7();
            // When the object serializes to a JSON object, metadata is added as in the key/value
            // constructor.
            _jsonMessage = JsonSerializer.Serialize(jsonSerializableObject, defaultOptions);
            // Arrays, strings, numbers and null are kept as serialized, without metadata. Example:
            // the string x becomes "x", and reading that back through the AuditLogEntry
            // constructor throws, because a JSON string cannot become an InnerAuditMessage.
            if (JsonNode.Parse(_jsonMessage) is JsonObject obj)
            {
                obj["ClientTimestamp"] = JsonSerializer.SerializeToNode(_timestamp, defaultOptions);
                obj["ClientInstanceId"] = JsonSerializer.SerializeToNode(_id, defaultOptions);
                obj["Severity"] = JsonSerializer.SerializeToNode(_severity, defaultOptions);
                // Existing properties with the metadata names are replaced by the entry's own
                // values.
                _jsonMessage = obj.ToJsonString(defaultOptions);
            }
        }
    }
}
