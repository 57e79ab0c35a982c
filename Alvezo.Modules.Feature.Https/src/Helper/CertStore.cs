/*
 * Finds the configured SSL certificate in an X509 certificate store and registers it with the
 * certificate list and certificate collection services. AddToCertificateListIfConfigured first
 * checks admin rights for LocalMachine stores. It then tries a thumbprint lookup, and runs a
 * subject lookup only if that misses or no thumbprint is set. Each lookup opens the store
 * read-only, takes the first certificate whose lower-cased thumbprint or subject contains the
 * search text, and disposes the store afterwards. GetCertificateFromStoreByThumbOrSubject applies
 * the same thumbprint-then-subject order but returns the result instead of registering it.
 */
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Enumerations;
using Alvezo.Modules.Feature.Https.Interfaces;
using Alvezo.Modules.Feature.Https.Ports;
using Alvezo.Modules.Feature.Https.ValueObjects;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace Alvezo.Modules.Feature.Https.Helper;

internal class CertStore
{

    /// <summary>
    /// The admin check runs before any store is opened, so a LocalMachine configuration without
    /// admin rights throws UnauthorizedAccessException here. A null options value, or one with both
    /// subject and thumbprint empty, only logs "No certificate specified".
    /// </summary>
    public static void AddToCertificateListIfConfigured(IServiceProvider serviceProvider)
    {

        var logger = serviceProvider.GetRequiredService<ILogger<CertStore>>();

        logger.LogTrace(nameof(AddToCertificateListIfConfigured));

        CheckCertificateAccessLocalMachineNeedsAdmin(serviceProvider);

        var optionsCertConfigStore = serviceProvider.GetRequiredService<IOptions<HttpsStoreCertConfigBase>>();
        var certConfigStore = optionsCertConfigStore?.Value;

        if (certConfigStore != null && (certConfigStore.Certificate.Subject.Length > 0 || certConfigStore.Certificate.Thumbprint.Length > 0))
        {
            var certCollection = serviceProvider.GetRequiredService<IHttpsBuildCertificateCollection>();
            var certificateList = serviceProvider.GetRequiredService<ICertificateList>();

            if (certConfigStore.Certificate.Thumbprint.Length > 0)
            {
                logger.LogTrace("Try adding certificate with matching fingerprint: {thumbprint}", certConfigStore.Certificate.Thumbprint);
                // A thumbprint hit returns at once, so the subject search can never add a second
                // certificate. A miss falls through to the subject search if a subject is
                // configured.
                if (AddCertificateWithMatchingFingerprint(logger, certConfigStore, certCollection, certificateList))
                    return;
            }

            if (certConfigStore.Certificate.Subject.Length > 0)
            {
                logger.LogTrace("Try adding certificate with matching subject: {subject}", certConfigStore.Certificate.Subject);
                AddCertificateWithMatchingSubject(logger, certConfigStore, certCollection, certificateList);
            }
        }
        else
        {
            logger.LogInformation("No certificate specified");
        }
    }

    /// <summary>
    /// Resolves the same options as the caller; if the options value is null, the check is skipped.
    /// </summary>
    public static void CheckCertificateAccessLocalMachineNeedsAdmin(IServiceProvider serviceProvider)
    {
        var optionsCertConfigStore = serviceProvider.GetRequiredService<IOptions<HttpsStoreCertConfigBase>>();
        var certConfigStore = optionsCertConfigStore?.Value;
        if (certConfigStore != null)
        {
            var logger = serviceProvider.GetRequiredService<ILogger<FeatureHttps>>();

            CheckCertificateNeedsAdminRights(certConfigStore.Certificate.Location, logger);
        }
    }

    public static void CheckCertificateNeedsAdminRights( StoreLocation location, ILogger? logger = null)
    {
        if (CheckCertificateAccessNeedsAdmin(location) == NeedsAdmin.ErrorNeedAdmin)
        {
            ThrowErrorNoAdminRightsError(logger);
        }
    }

    /// <summary>
    /// Logs only when a logger is given, then always throws, so callers never continue past this
    /// call.
    /// </summary>
    public static void ThrowErrorNoAdminRightsError(ILogger? logger= null)
    {
        logger?.LogError("NO ADMIN RIGHTS");
        logger?.LogError("NO ADMIN RIGHTS BUT ACCESSING LOCAL MACHINE CERTIFICATE !!!");
        logger?.LogError("NO ADMIN RIGHTS");
        throw new UnauthorizedAccessException("You configured certificates with localmachine=admin but you have no admin rights");
    }

    /// <summary>
    /// ErrorNeedAdmin means a LocalMachine store is requested without admin rights; NoCanContinue
    /// covers every other case.
    /// </summary>
    public enum NeedsAdmin { ErrorNeedAdmin, NoCanContinue }

    /// <summary>
    /// Only LocalMachine triggers the rights check: CurrentUser returns NoCanContinue without
    /// calling UserHelpers.CheckIsAdmin.
    /// </summary>
    public static NeedsAdmin CheckCertificateAccessNeedsAdmin(StoreLocation location)
    {
        if (location == StoreLocation.LocalMachine)
        {
            if (!UserHelpers.CheckIsAdmin())
            {
                return NeedsAdmin.ErrorNeedAdmin;
            }
        }
        return NeedsAdmin.NoCanContinue;
    }

    /// <summary>
    /// The caller owns the returned store and must dispose it; callers here wrap it in using
    /// blocks. Open failures are logged at trace level and rethrown unchanged.
    /// </summary>
    public static X509Store OpenStoreBasedOnConfiguration(HttpsStoreCertConfig certConfigStore, ILogger logger)
    {
        try
        {
            var store = new X509Store(certConfigStore.Store, certConfigStore.Location, OpenFlags.ReadOnly);
            store.Open(OpenFlags.ReadOnly);
            return store;
        }
        catch (Exception e)
        {
            logger.LogTrace("OpenStoreBasedOnConfiguration - exception occured: {message}", e.Message);
            throw;
        }
    }

    public enum FoundBy {Subject, Thumbprint, NotFound }

    /// <summary>
    /// The thumbprint is tried first. On a miss, the subject search runs and foundBy becomes
    /// Subject. If both miss, the result is (null, NotFound).
    /// </summary>
    public static (X509Certificate2? found, FoundBy foundBy) GetCertificateFromStoreByThumbOrSubject( HttpsStoreCertConfig config, ILogger logger)
    {
        using (var store = OpenStoreBasedOnConfiguration(config, logger))
        {
            var foundBy = FoundBy.Thumbprint;
            var found = GetCertificateFromStoreByThumbprint(store, config.Thumbprint);
            if (found == null)
            {
                found = GetCertificateFromStoreBySubject(store, config.Subject);
                foundBy = FoundBy.Subject;
            }
            // foundBy was set to Subject before the subject search's outcome was known, so a
            // double miss is corrected here.
            if (found == null)
                foundBy = FoundBy.NotFound;

            return (found, foundBy);
        }
    }

    private static void AddCertificateWithMatchingSubject(ILogger<CertStore> logger, HttpsStoreCertConfigBase certConfigStore,
        IHttpsBuildCertificateCollection certCollection, ICertificateList certificateList)
    {
        using (var store = OpenStoreBasedOnConfiguration(certConfigStore.Certificate, logger))
        {
            // The whole options object is serialized once and reused by both the search log line
            // and the failure log line.
            var jsonStore = JsonSerializer.Serialize(certConfigStore);

            logger.LogInformation("Searching for certificate by subject: {jsonStore}", jsonStore);

            var searchSubject = certConfigStore.Certificate.Subject.ToLowerInvariant();
            var cert = GetCertificateFromStoreBySubject(store, searchSubject);

            if (cert != null)
            {
                logger.LogInformation("Matching certificate found");
                var certConfig = new HttpsCertificateConfigBase();
                // Registers the certificate with a new default HttpsCertificateConfigBase, not
                // with settings taken from certConfigStore.
                certificateList.AddCertificate(CertType.Ssl, new CertAndConfig(cert, new HttpsCertificateConfigBase()));
                // The description records CertificateSource.Store, CertificateType.Ssl and the
                // configured Url from the store options.
                certCollection.Add(BuildCertDescription(certConfigStore, cert));
            }
            else
            {
                // The message names the short-subject case because
                // GetCertificateFromStoreBySubject returns null for searches of three characters
                // or fewer.
                logger.LogError("Couldn't find certificate by subject or subject length < 4: {jsonStore}", jsonStore);
            }
        }
    }

    public static CertificateDescription BuildCertDescription(HttpsStoreCertConfigBase certConfigStore, X509Certificate2 certificate)
    {
        return new CertificateDescription(CertificateSource.Store, CertificateType.Ssl, certificate, certConfigStore.Url);
    }

    public static X509Certificate2? GetCertificateFromStoreBySubject(X509Store store, string searchSubject)
    {
        if (searchSubject.Length > 3)
        {
            var search = searchSubject.ToLowerInvariant();
            var certs = store.Certificates.Where(w => w.Subject.ToLowerInvariant().Contains(search));
            if (certs.Any())
            {
                var first = certs.First();
                return first;
            }
        }
        return null;
    }

    /// <summary>
    /// Null, empty or whitespace input returns null. Matching is a case-insensitive substring test,
    /// so a partial thumbprint such as its first eight hex digits selects the first certificate
    /// whose thumbprint contains them.
    /// </summary>
    public static X509Certificate2? GetCertificateFromStoreByThumbprint(X509Store store, string searchThumbrint)
    {
        if (string.IsNullOrWhiteSpace(searchThumbrint))
            return null;

        searchThumbrint = searchThumbrint.ToLowerInvariant();
        var certs = store.Certificates.Select(s => s).
          Where(w => w.Thumbprint.ToLowerInvariant().Contains(searchThumbrint));
        if (certs.Any())
        {
            var first = certs.First();
            return first;
        }

        return null;
    }

    /// <summary>
    /// Returns true only when a certificate was found and added, which tells the caller to skip the
    /// subject search.
    /// </summary>
    private static bool AddCertificateWithMatchingFingerprint(ILogger<CertStore> logger, HttpsStoreCertConfigBase certConfigStore,
            IHttpsBuildCertificateCollection certCollection, ICertificateList certificateList)
    {
        var config = certConfigStore.Certificate;
        using (var store = OpenStoreBasedOnConfiguration(certConfigStore.Certificate, logger))
        {
            var jsonStore = JsonSerializer.Serialize(certConfigStore);

            logger.LogTrace("Searching for certificate by thumbprint: {jsonStore}", jsonStore);

            var searchThumbrint = config.Thumbprint.ToLowerInvariant();
            var cert = GetCertificateFromStoreByThumbprint(store, searchThumbrint);

            if (cert != null)
            {
                logger.LogTrace("Matching certificate with same thumbprint found: {searchThumbrint}", searchThumbrint);
                certificateList.AddCertificate(CertType.Ssl, new CertAndConfig(cert, new HttpsCertificateConfigBase()));
                certCollection.Add(BuildCertDescription(certConfigStore, cert));
                return true;
            }
            else
            {
                logger.LogError("Could not find certificate by thumbprint: {jsonStore}", jsonStore);
                return false;
            }
        }
    }
}
