/*
 * Two export formats; default(ExportFormat) is Cer.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public enum ExportFormat
{
    Cer,
    Pfx
}
