namespace Alvezo.Modules.Feature.Https.Configs;

/// <summary>
/// Section "HttpsDefault": which HTTPS parts are on.
/// </summary>
public class HttpsDefaultConfig
{
    public static readonly string DefaultRootKey = "HttpsDefault";

    public UseCertificates UseConfiguredCertificates { get; set; } = UseCertificates.NotInDev;
    public UseCertificateAuthentication UseCertificateAuthentication { get; set; } = UseCertificateAuthentication.NotInDev;
    public UseHttpClientToServerAuthentication UseHttpClientToServerAuthentication { get; set; } = UseHttpClientToServerAuthentication.DontUse;
    public UseValidateCorrectServerSslCert UseValidateCorrectServerSslCert { get; set; } = UseValidateCorrectServerSslCert.DontUse;
    public bool UseHsts { get; set; }
    public bool UseHttpsRedirection { get; set; }
}
