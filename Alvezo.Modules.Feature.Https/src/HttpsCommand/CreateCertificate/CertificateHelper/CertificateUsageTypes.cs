/*
 * NotSet is last (value 4), so default(CertificateUsageTypes) is Ssl.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public enum CertificateUsageTypes
{
    Ssl,
    ClientAuth,
    ClientAuthAndSsl,
    RootSigningCertificate,
    NotSet
}
