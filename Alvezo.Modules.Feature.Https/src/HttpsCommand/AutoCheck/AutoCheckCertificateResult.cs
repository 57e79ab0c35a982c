namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck
{
    /// <summary>
    /// Represents the result of a certificate auto-check operation.
    /// Contains the default HTTPS configuration and a list of certificate checks performed during the auto-check.
    /// </summary>
    public record AutoCheckCertificateResult(CertHttpsDefault DefaultConfig, List<CertificateResult> CertificateResultList)
    {
    }
}
