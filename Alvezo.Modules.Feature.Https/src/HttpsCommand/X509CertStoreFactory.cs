/*
 * Builds an X509Store for the given name and location, opens it with the requested flags, and
 * returns it in a wrapper that the caller must dispose.
 */
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class X509CertStoreFactory : IX509CertStoreFactory
{
    public IX509CertStore Open(OpenFlags flags, StoreName name, StoreLocation location)
    {
        var store = new X509Store(name, location);
        store.Open(flags);
        return new X509CertStore(store, name, location);
    }
}
