/*
 * Pairs certificate properties with creation settings; the one-argument form supplies a new
 * SslCertificateCreateConfig built with false.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public record struct CertConfig(CertificateProperties CertProps, SslCertificateCreateConfig CertInfo)
{
    public CertConfig(CertificateProperties certProps) : this(certProps, new SslCertificateCreateConfig(false)) { }
}
