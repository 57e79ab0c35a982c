/*
 * Installs a certificate file into the current user's personal store, reading its password from a
 * file. Other certificates with the same subject but a different thumbprint are removed first, and
 * installation is verified by reopening the store and finding the thumbprint. The call returns
 * true only when a new certificate was added and then found. It returns false when the identical
 * certificate was already present, when verification fails, or on any exception inside the try
 * block.
 */
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class InstallCertificateHelper : IInstallCertificate
{
    public bool InstallCertificate(IFileSystem fileSystem, string certFilePath, string passwordFilePath, ILogger? logger)
    {
        // The password file is read outside the try block, so a failure here propagates to the
        // caller instead of returning false.
        var password = fileSystem.ReadAllText(passwordFilePath);
        // security: always generate private keys protected for current user only
        var x509KeyStorageFlags = X509KeyStorageFlags.UserKeySet | X509KeyStorageFlags.PersistKeySet;
        var storeName = StoreName.My;

        try
        {
            var certificate = new X509Certificate2(certFilePath, password, x509KeyStorageFlags);

            var store = new X509Store(storeName, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);

            // Subject comparison is exact and case-sensitive, via string.Equals.
            var anySameSubject = store.Certificates.Any(c => c.Subject.Equals(certificate.Subject));
            var sameCertificateFound = false;
            if (anySameSubject)
            {
                var removedAny = false;
                logger?.LogWarning("Certificate with subject: [{subject}] already exists in store [my]. Will install and remove old one.",certificate.Subject);
                // remove all with same subject
                store.Certificates.Where(c => c.Subject.Equals(certificate.Subject))
                    .ToList().ForEach(c =>
                    {
                        if (!c.Thumbprint.Equals(certificate.Thumbprint))
                        {
                            logger?.LogInformation("Removing certificate with subject: [{subject}] from store [my]", c.Subject);
                            store.Remove(c);
                            removedAny = true;
                        }
                        else
                        {
                            sameCertificateFound = true;
                            logger?.LogInformation("Same certificate found: [{subject}] in store [my] ",certificate.Subject);
                        }
                    });
                // Rechecks the store for leftover same-subject certificates with other
                // thumbprints. If any remain, one error is logged per same-subject certificate,
                // including the retained one.
                if (store.Certificates.Any(c => c.Subject.Equals(certificate.Subject) && !c.Thumbprint.Equals(certificate.Thumbprint)))
                {
                    store.Certificates.Where(c => c.Subject.Equals(certificate.Subject)).ToList().ForEach(c =>
                    {
                        logger?.LogError("Removal of certificate with subject: [{subject}] from store [my] failed", certificate.Subject);
                    });
                }
                else
                {
                    if (removedAny)
                    {
                        logger?.LogInformation("All certificates with subject: [{subject}] removed from store [my]", certificate.Subject);
                    }
                }
            }

            // Adds only when the exact thumbprint was not already present, so reinstalling the
            // same file does not duplicate it.
            if (!sameCertificateFound)
            {
                logger?.LogInformation("Adding new certificate: [{subject}] thumbprint [{thumbprint}] to store [my]",
                certificate.Subject, certificate.Thumbprint);
                store.Add(certificate);
            }

            store.Close();

            // Reopens the store read-only to confirm persistence. validOnly is false, so untrusted
            // or expired certificates still count as found.
            store.Open(OpenFlags.ReadOnly);
            var foundCerts = store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false);
            store.Close();

            if (!sameCertificateFound)
            {
                logger?.LogInformation("Installed certificate from {certFilePath} - verify now", certFilePath);
            }
            else
            {
                logger?.LogInformation("Certificate from {certFilePath} already installed - verify now to play it safe",certFilePath);
            }
            if (foundCerts.Count > 0)
            {
                logger?.LogInformation("Verified successfully certificate installation from {certFilePath}", certFilePath);
                // Returns false when the certificate was already there, even though verification
                // succeeded, so true means "newly installed".
                return !sameCertificateFound;
            }
            logger?.LogError("Failed to verify certificate installation from {certFilePath}", certFilePath);
            return false; 
        }
        catch (Exception e)
        {
            logger?.LogError(e, "Failed to install certificate from {certFilePath}", certFilePath);
            return false;
        }
    }

}
