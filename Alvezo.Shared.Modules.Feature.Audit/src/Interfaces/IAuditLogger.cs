/*
 * Requires implementers to supply only the first LogAudit, which takes a built entry and an
 * optional timeout. Every other overload is a default method that builds an AuditLogEntryBase and
 * funnels into it. The severity-named variants only fix the level, and overloads without a level
 * use Normal. Default interface members are callable only through a reference typed as
 * IAuditLogger.
 */
using Alvezo.Shared.Modules.Feature.Audit.Common;
using System;
using System.Linq;

namespace Alvezo.Shared.Modules.Feature.Audit.Interfaces
{
    // this interface serves to allow us to break / pull apart the logging 
    // from the persistence and send mechanism of audit items
    public interface IAuditLogger
    {
        void LogAudit(AuditLogEntryBase baseEntry, TimeSpan? timeout = null);

        void LogAudit(AuditLogSeverity severity, params (string key, object? value)[] parameters)
        {
            var logEntry = new AuditLogEntryBase(severity, parameters);
            // Calls the one-argument form, so the timeout stays null for every entry logged
            // through these helpers. A timeout needs the entry built directly and passed to the
            // first overload.
            LogAudit(logEntry);
        }

        void LogAudit(AuditLogSeverity severity, object jsonSerializableObject)
        {
            var logEntry = new AuditLogEntryBase(severity, jsonSerializableObject);
            LogAudit(logEntry);
        }

        void LogAudit(object jsonSerializableObject)
        {
            LogAudit(AuditLogSeverity.Normal, jsonSerializableObject);
        }

        /// <summary>
        /// A call with no arguments lands here and produces a Normal entry holding only the three
        /// metadata fields.
        /// </summary>
        void LogAudit(params (string key, object? value)[] parameters)
        {
            LogAudit(AuditLogSeverity.Normal, parameters);
        }

        void LogAuditVerbose(params (string key, object? value)[] parameters)
        {
            LogAudit(AuditLogSeverity.Verbose, parameters);
        }

        void LogAuditVerbose(object jsonSerializableObject)
        {
            LogAudit(AuditLogSeverity.Verbose, jsonSerializableObject);
        }

        void LogAuditCritical(params (string key, object? value)[] parameters)
        {
            LogAudit(AuditLogSeverity.Critical, parameters);
        }

        void LogAuditCritical(object jsonSerializableObject)
        {
            LogAudit(AuditLogSeverity.Critical, jsonSerializableObject);
        }

        void LogAuditError(params (string key, object? value)[] parameters)
        {
            LogAudit(AuditLogSeverity.Error, parameters);
        }

        void LogAuditError(object jsonSerializableObject)
        {
            LogAudit(AuditLogSeverity.Error, jsonSerializableObject);
        }
    }
}
