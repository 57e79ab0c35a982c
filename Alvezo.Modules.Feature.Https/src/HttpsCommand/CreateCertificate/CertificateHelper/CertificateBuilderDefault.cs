/*
 * UseNoDefaultDnsAndIp is an alias for NoDefaultDnsAndIp, value 0.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public enum CertificateBuilderDefault
{
    NoDefaultDnsAndIp,
    UseDefaultDnsAndIp,
    UseNoDefaultDnsAndIp = NoDefaultDnsAndIp
}
