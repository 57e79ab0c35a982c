namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    // we currently have only Json (sent over HTTP)
    public enum AuditExporterFormat
    {
        /// <summary>
        /// Only supported export format.
        /// </summary>
        Json
    }
}
