namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

/// <summary>
/// Result of a certificate automatic check.
/// </summary>
public record struct CertificateResult(CertType CertType, bool CertFound, string CertName, CertMatch Match, string SearchName, string SearchThumbprint, bool AccessibleByCallingUser, bool NeedsAdminRights)
{
    /// <summary>
    /// The invalid certificate name.
    /// </summary>
    public static string InvalidCertName => "?";
}
