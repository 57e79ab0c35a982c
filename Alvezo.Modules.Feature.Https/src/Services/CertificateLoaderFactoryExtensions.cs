/*
 * Resolves a store certificate from its config: it tries the thumbprint first when one is set, and
 * the subject otherwise.
 */
using Alvezo.Modules.Feature.Https.Configs;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Services;

public static class CertificateLoaderFactoryExtensions
{
    public static bool TryLoadCertificateByConfig(this ICertificateLoader loader, HttpsStoreCertConfig certConfig, [NotNullWhen(true)] out X509Certificate2? certificate)
    {
        if (!String.IsNullOrEmpty(certConfig.Thumbprint))
        {
            if (loader.TryLoadCertificateByThumbprint(certConfig.Thumbprint, out certificate))
                return true;
        }

        // This is reached when the thumbprint is empty or not found; a null Subject is passed as
        // String.Empty.
        return loader.TryLoadCertificateBySubject(certConfig.Subject ?? String.Empty, out certificate);
    }
}
