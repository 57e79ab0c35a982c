namespace Alvezo.Shared.Modules.Feature.Audit.Common
{
    // we currently have only HttpJson
    public enum AuditExporterFormat
    {
        /// <summary>
        /// Only supported export format.
        /// </summary>
        HttpJson
    }
}
