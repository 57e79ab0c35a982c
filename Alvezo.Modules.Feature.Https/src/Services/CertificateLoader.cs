/*
 * Contracts for finding certificates by subject or thumbprint; a factory builds a loader for one
 * configured store, and loaders are disposable.
 */
namespace Alvezo.Modules.Feature.Https.Services;

using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Configs;

public interface ICertificateLoader : IDisposable
{
    /// <summary>
    /// A true return guarantees a non-null certificate; on false the out value may be null.
    /// </summary>
    bool TryLoadCertificateBySubject(string subject, [NotNullWhen(true)] out X509Certificate2? certificate);
    bool TryLoadCertificateByThumbprint(string fingerprint, [NotNullWhen(true)] out X509Certificate2? certificate);
}

public interface ICertificateLoaderFactory
{
    ICertificateLoader CreateLoaderForStore(HttpsStoreCertConfig certConfigStore);
}
