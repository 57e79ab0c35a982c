/*
 * Builds an X500 distinguished name from the fields of an SslCertificateCreateConfig.
 */
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Interfaces;

public interface ICertHelper
{
    X500DistinguishedName CreateDistinguishedName(SslCertificateCreateConfig config);
}
