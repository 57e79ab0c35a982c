using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Authentication.Certificate;

namespace Alvezo.Modules.Feature.Https.Configs;

/// <summary>
/// Section "HttpsAuth": the root that incoming client certificates must chain to, and the
/// validation rules (defaults as the commands' own auto configuration writes them).
/// </summary>
public class HttpsCertificateAuthenticationConfig : HttpsCertificateConfigBase
{
    public static readonly string DefaultRootKey = "HttpsAuth";

    public bool ValidateValidityPeriod { get; set; } = true;
    public bool ValidateCertificateUse { get; set; } = true;
    public CertificateTypes AllowedCertificateTypes { get; set; } = CertificateTypes.Chained | CertificateTypes.SelfSigned;
    public X509RevocationFlag X509RevocationFlag { get; set; } = X509RevocationFlag.EntireChain;
    public X509RevocationMode X509RevocationMode { get; set; } = X509RevocationMode.NoCheck;

    public bool IsValid => Certificate != null && (!string.IsNullOrWhiteSpace(Certificate.Subject) || !string.IsNullOrWhiteSpace(Certificate.Thumbprint));
}

/// <summary>
/// Section "HttpsClientToServerAuth": the client certificate outgoing calls present.
/// </summary>
public class HttpClientToServerAuthCertificateConfig : HttpsCertificateConfigBase
{
    public static readonly string DefaultRootKey = "HttpsClientToServerAuth";
}

/// <summary>
/// Section "HttpsValidateCorrectServerSslCert": the server certificate outgoing calls accept.
/// </summary>
public class HttpsValidateCorrectServerSslCertConfig : HttpsCertificateConfigBase
{
    public static readonly string DefaultRootKey = "HttpsValidateCorrectServerSslCert";
}
