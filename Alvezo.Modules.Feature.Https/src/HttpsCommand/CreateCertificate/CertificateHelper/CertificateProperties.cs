/*
 * Pairs a certificate type with the DNS names and IP addresses to cover.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    public record struct CertificateProperties(
        CertificateRequestBuilder.CertificateTypes CertificateType,
        List<string> DnsList,
        List<string> IpAddressList);
}
