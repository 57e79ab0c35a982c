/*
 * Client-side fields shared by the client and server audit entry classes.
 */
using System;

namespace Alvezo.Shared.Modules.Feature.Audit.Interfaces
{
    public interface IAuditLogEntry
    {
        Guid ClientInstanceId { get;  }
        string AuditJsonMessage { get; }
        DateTimeOffset ClientTimestamp { get; }
    }
}
