/*
 * Pairs an X509 certificate with the HTTPS certificate configuration that goes with it.
 */
using Alvezo.Modules.Feature.Https.Configs;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Ports
{
    public record CertAndConfig(X509Certificate2 Certificate, HttpsCertificateConfigBase certConfig);
}
