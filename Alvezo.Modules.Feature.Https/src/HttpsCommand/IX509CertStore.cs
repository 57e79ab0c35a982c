/*
 * A disposable certificate store that can add and remove certificates and look them up by subject
 * or thumbprint; the lookups may return null. The factory opens a store by name and location and
 * may also return null, so callers check the result and dispose the store.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public interface IX509CertStore : IDisposable
{
    public void Add(X509Certificate2 certificate);

    void Remove(X509Certificate2 certificate);
    
    X509Certificate2? GetBySubject(string subject);
    
    X509Certificate2? GetByThumbprint(string thumbPrint);
    
    StoreName Name { get; }
    
    StoreLocation Location { get; }
}

public interface IX509CertStoreFactory
{
    public IX509CertStore? Open(OpenFlags flags, StoreName name, StoreLocation location);
}
