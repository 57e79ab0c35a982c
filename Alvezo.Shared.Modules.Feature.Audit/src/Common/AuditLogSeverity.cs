/*
 * Verbose (0) is the default; JSON carries the names.
 */
namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    public enum AuditLogSeverity
    {
        Verbose,
        Normal,
        Critical,
        Error
    }
}
