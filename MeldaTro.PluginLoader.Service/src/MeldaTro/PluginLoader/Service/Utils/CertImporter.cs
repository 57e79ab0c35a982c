/*
 * Loads every .pfx file in a fixed directory that has a matching password file beside it, then
 * replaces the whole content of the current user's personal certificate store with those
 * certificates. The store is only cleared when at least one certificate was loaded, so a directory
 * with no usable files leaves existing entries in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace MeldaTro.PluginLoader.Service.Utils;

class CertImporter
{
    public static void Import()
    {
        var certDir = Path.GetFullPath("/etc/alvezo/pluginloader/");

        using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            Console.WriteLine("Reading dir " + certDir);
            var imported = new List<X509Certificate2>();
            foreach (var certFile in Directory.EnumerateFiles(certDir, "*.pfx", SearchOption.TopDirectoryOnly))
            {
                Console.Write("Found certificate '" + certFile + "'");
                // For "server.pfx" this looks for "server.pfx.$password.txt"; its entire text,
                // unchanged, becomes the password.
                var passwordFile = certFile + ".$password.txt";
                if (!File.Exists(passwordFile))
                {
                    Console.WriteLine(" ... ignoring: password file not found '" + passwordFile + "'");
                    continue;
                }

                Console.WriteLine(" ... importing");
                // PersistKeySet keeps the private key after the process exits, so the stored
                // certificates stay usable. A bad password throws here, before the store is
                // cleared, which leaves the store untouched.
                var newCert = X509CertificateLoader.LoadPkcs12FromFile(certFile, File.ReadAllText(passwordFile),
                    X509KeyStorageFlags.DefaultKeySet | X509KeyStorageFlags.PersistKeySet);
                imported.Add(newCert);
            }

            if (imported.Count > 0)
            {
                Console.WriteLine("Clearing Certificate Store");
                // Everything is removed first, so afterwards the store holds only this run's
                // certificates.
                store.RemoveRange(store.Certificates);

                foreach (var cert in imported)
                {
                    store.Add(cert);
                }
            }

            store.Close();
        }
    }
}
