using Alvezo.Modules.Feature.Https.Helper;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

internal static class CertificateWriter
{
    /// <summary>
    /// Remove any certificates in the store with the same subject, but different thumbprint.
    /// Ensures the target store does not contain duplicate subject certs that could cause Windows schannel mapper conflicts.
    /// </summary>
    private static void RemoveDuplicatesBySubject(IX509CertStore store, string subject, string? exceptThumbprint, ILogger? logger)
    {
        // Cleanup runs only for X509CertStore. Other IX509CertStore implementations keep their
        // same-subject certificates.
        if (store is X509CertStore stdStore)
        {
            var rawStore = stdStore.Store;
            try
            {
                // Subject is matched as the full distinguished-name string with a case-sensitive
                // ordinal comparison, while thumbprints are compared case-insensitively. ToList
                // materializes the matches before any removal.
                var toRemove = rawStore.Certificates.Cast<X509Certificate2>()
                    .Where(c => c.Subject.Equals(subject) && (exceptThumbprint == null || !string.Equals(c.Thumbprint, exceptThumbprint, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                foreach (var c in toRemove)
                {
                    logger?.LogInformation("Removing duplicate certificate with same subject from store: {subject} thumbpr={thumb}", c.Subject, c.Thumbprint);
                    rawStore.Remove(c);
                }
            }
            catch (Exception rex)
            {
                // Failures are logged and swallowed, so the caller still goes on to add the new
                // certificate.
                logger?.LogWarning(rex, "Failed during duplicate cleanup for subject: {subject}", subject);
            }
        }
    }

    /// <summary>
    /// Writes a certificate to the specified certificate store based on the provided settings.
    /// </summary>
    /// <param name="writeMode">Specifies how to handle existing certificates: overwrite or skip if exists.</param>
    /// <param name="searchMode">Specifies how to search for existing certificates in the store: by thumbprint, subject, or both.</param>
    /// <param name="location">The certificate store location (CurrentUser or LocalMachine).</param>
    /// <param name="name">The certificate store name (e.g. My, Root).</param>
    /// <param name="fileName">The path to the certificate file (.pfx/.cer).</param>
    /// <param name="password">The password for the certificate file (if needed).</param>
    /// <param name="flags">Key storage flags for certificate loading (default: MachineKeySet | PersistKeySet).</param>
    /// <param name="logger">Optional logger for detailed operation logging.</param>
    /// <returns>True if certificate was written successfully, false otherwise.</returns>
    public static bool WriteCertificate(WriteMode writeMode, SearchMode searchMode, StoreLocation location, StoreName name, string fileName, string password, X509KeyStorageFlags flags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet, ILogger? logger = null)
    {
        CertStore.CheckCertificateNeedsAdminRights(location, logger);
        // The store is disposed once the write returns.
        using var certStore = GetStoreObject(location, name);
        return WriteCertificate(writeMode, searchMode, fileName, password, certStore, flags, logger);
    }

    /// <summary>
    /// Opens the certificate store for writing operations.
    /// </summary>
    /// <param name="location">The certificate store location (CurrentUser or LocalMachine).</param>
    /// <param name="name">The certificate store name (e.g. My, Root).</param>
    /// <param name="logger">Optional logger for logging operations</param>
    /// <returns>The opened IX509CertStore instance for write access to the specified location.</returns>
    public static IX509CertStore GetStoreObject(StoreLocation location, StoreName name, ILogger? logger = null)
    {
        var storeFactory = new X509CertStoreFactory();
        CertStore.CheckCertificateNeedsAdminRights(location, logger);
        return storeFactory.Open(OpenFlags.ReadWrite, name, location);
    }

    /// <summary>
    /// Writes a certificate from file to the specified certificate store.
    /// </summary>
    /// <param name="writeMode">Specifies how to handle existing certificates: overwrite or skip if exists.</param>
    /// <param name="searchMode">Specifies how to search for existing certificates in the store.</param>
    /// <param name="fileName">The path to the certificate file (.pfx/.cer).</param>
    /// <param name="password">The password for the certificate file (if needed).</param>
    /// <param name="store">The certificate store to write to.</param>
    /// <param name="flags">Key storage flags for certificate loading (default: MachineKeySet | PersistKeySet).</param>
    /// <param name="logger">Optional logger for detailed operation logging.</param>
    /// <returns>True if certificate was written successfully, false otherwise.</returns>
    public static bool WriteCertificate(WriteMode writeMode, SearchMode searchMode, string fileName, string password, IX509CertStore store, X509KeyStorageFlags flags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet, ILogger? logger = null)
    {
        logger?.LogInformation("Loading certificate from {fileName}", fileName);
        logger?.LogInformation("Using flags to load and write certificate: {flags}", flags);
        // A wrong password or an unreadable file throws here and is not caught. MachineKeySet
        // places any private key in the machine key container.
        var certToWrite = new X509Certificate2(fileName, password, flags);
        return WriteCertificate(writeMode, searchMode, store, certToWrite, logger);
    }

    /// <summary>
    /// Writes a loaded X509Certificate2 object to the specified certificate store.
    /// </summary>
    /// <param name="writeMode">Specifies how to handle existing certificates: overwrite or skip if exists.</param>
    /// <param name="searchMode">Specifies how to search for existing certificates in the store in order to decide if they will be overwritten. </param>
    /// <param name="store">The certificate store to write to.</param>
    /// <param name="certToWrite">The loaded certificate object to write (contains thumbprint and subject information).</param>
    /// <param name="logger">Optional logger for detailed operation logging.</param>
    /// <returns>True if certificate was written successfully, false otherwise.</returns>
    public static bool WriteCertificate(WriteMode writeMode, SearchMode searchMode, IX509CertStore store, X509Certificate2 certToWrite, ILogger? logger = null)
    {

        logger?.LogInformation("Start writing certificate = {subjectName} {thumbPrint} to store location: {storeLocation} store name: {storeName}", certToWrite.SubjectName, certToWrite.Thumbprint, store.Location, store.Name);
        CertStore.CheckCertificateNeedsAdminRights(store.Location, logger);
        // Invalid is rejected before any store search. This and the admin-rights check are the
        // only early exits before searching.
        if (writeMode == WriteMode.Invalid)
        {
            logger?.LogError("Invalid write mode");
            return false;
        }

        // Find existing certs based on search mode
        X509Certificate2? existingCert = null;
        // Any other searchMode leaves existingCert null, so the certificate is treated as absent.
        switch (searchMode)
        {
            case SearchMode.SearchByThumbprint:
                existingCert = store.GetByThumbprint(certToWrite.Thumbprint);
                break;

            // The subject fallback can return a different certificate that only shares the
            // subject.
            case SearchMode.SearchByThumbThenBySubject:
                existingCert = store.GetByThumbprint(certToWrite.Thumbprint);
                if (existingCert == null)
                    existingCert = store.GetBySubject(certToWrite.Subject);
                break;

            case SearchMode.SearchBySubject:
                existingCert = store.GetBySubject(certToWrite.Subject);
                break;
        }

        // Handle different write modes
        switch (writeMode)
        {
            case WriteMode.Overwrite:
                if (existingCert is not null)
                {
                    // If the certificates are identical, skip writing to avoid duplicates
                    if (certToWrite.Equals(existingCert))
                    {
                        logger?.LogInformation("Certificate is the same no need to overwrite: {certSubject} {certThumbprint}", existingCert.Subject, existingCert.Thumbprint);
                        return true;
                    }

                    // Remove duplicates with same subject (any other thumbprint) to prevent schannel cert mapper accepting multiple certs with same subject but different thumbprints (diff key or same thumbprints)
                    RemoveDuplicatesBySubject(store, certToWrite.Subject, null, logger);
                }
                // When nothing was found, no cleanup runs. Under SearchByThumbprint, other
                // certificates with the same subject then stay beside the new one.
                break;

            case WriteMode.IfNotExist:
                if (existingCert is not null)
                {
                    logger?.LogInformation("Certificate already exists: {certSubject} {certThumbprint} - do nothing", existingCert.Subject, existingCert.Thumbprint);
                    // True here means the certificate is already present, not that it was written.
                    return true;
                }
                // None existing; pre-clean duplicates with same subject (should be none) to be extra safe
                RemoveDuplicatesBySubject(store, certToWrite.Subject, null, logger);
                break;
        }

        logger?.LogInformation("Writing certificate = {certSubject} thumbpr = {certThumbprint} to store location: {storeLocation} store name: {storeName}", certToWrite.SubjectName.Name, certToWrite.Thumbprint, store.Location, store.Name);
        store.Add(certToWrite);

        // Re-runs the same search to confirm the write. An unrecognized searchMode yields null and
        // logs a failure.
        X509Certificate2? writed = searchMode switch
        {
            SearchMode.SearchByThumbprint => store.GetByThumbprint(certToWrite.Thumbprint),
            SearchMode.SearchBySubject => store.GetBySubject(certToWrite.Subject),
            SearchMode.SearchByThumbThenBySubject => store.GetByThumbprint(certToWrite.Thumbprint) ?? store.GetBySubject(certToWrite.Subject),
            _ => null
        };

        if (writed is not null)
            logger?.LogInformation("Certificate successfully written to: {certSubject} thumbpr = {certThumbprint} to store location: {storeLocation} store name: {storeName}", certToWrite.SubjectName.Name, certToWrite.Thumbprint, store.Location, store.Name);
        else
            logger?.LogInformation("Failed to write certificate to: {certSubject} thumbpr = {certThumbprint} to store location: {storeLocation} store name: {storeName}", certToWrite.SubjectName.Name, certToWrite.Thumbprint, store.Location, store.Name);

        logger?.LogInformation("Adding new certificate to store: {CertificateSubject} {certThumbprint}", certToWrite.Subject, certToWrite.Thumbprint);
        // The confirmation only changes what is logged. Once Add is reached, the method returns
        // true.
        return true;
    }
}
