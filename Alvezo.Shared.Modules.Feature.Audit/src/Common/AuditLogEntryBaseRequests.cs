/*
 * Batches transport entries into one request body; defaults to an empty array.
 */
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using System;

namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public class AuditLogEntryBaseRequests 
    {        
        public AuditLogEntry[] AuditLogEntries { get; set; } = Array.Empty<AuditLogEntry>();
    }
}
