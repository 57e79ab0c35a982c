/*
 * Wraps an opened X509Store along with the name and location it was opened with, and forwards adds
 * and removals to it. Lookups by subject or thumbprint go through the CertStore helpers. Disposing
 * the wrapper disposes the underlying store, so the wrapper owns it.
 */
using Alvezo.Modules.Feature.Https.Helper;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class X509CertStore : IX509CertStore
{
    private readonly X509Store _store;
    private readonly StoreName _name;
    private readonly StoreLocation _location;

    /// <summary>
    /// The store should already be open; name and location are only recorded and are not checked
    /// against the store.
    /// </summary>
    public X509CertStore(X509Store store, StoreName name, StoreLocation location)
    {
        _name = name;
        _store = store;
        _location = location;
    }

    public X509Store Store => _store;

    public StoreName Name => _name;

    public StoreLocation Location => _location;

    public void Add(X509Certificate2 certificate)
    {
        _store.Add(certificate);
    }

    public void Dispose()
    {
        _store.Dispose();
    }

    public X509Certificate2 GetBySubject(string subject)
    {
        return CertStore.GetCertificateFromStoreBySubject(_store, subject);
    }

    public X509Certificate2 GetByThumbprint(string thumbPrint)
    {
        return CertStore.GetCertificateFromStoreByThumbprint(_store, thumbPrint);
    }

    public void Remove(X509Certificate2 certificate)
    {
        _store.Remove(certificate);
    }
}
