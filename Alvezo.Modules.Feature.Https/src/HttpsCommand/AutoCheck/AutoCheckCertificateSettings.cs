/*
 * Checks whether the HTTPS certificates named in configuration can be found in the certificate
 * stores and opened by the calling user, and can test a live client connection with them.
 * CheckDetailed is the shared step: it reads the default HTTPS settings, looks up four
 * certificates (server SSL, authentication, client-to-server authentication and server validation)
 * and combines them into one result with admin flags. Check turns that result into a pass flag and
 * a short message. CheckClientConnection uses the result to stop early, then builds an HttpClient
 * from the validation and client certificates and requests a fixed route. Each lookup rebuilds its
 * configuration through GetConfig, so the logger is the only state the calls share.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Helper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

public class AutoCheckCertificateSettings
{
    /// <summary>
    /// Passed to every certificate store lookup and to the client handler, so their messages all go
    /// to the same log.
    /// </summary>
    private readonly ILogger _logger = Helper.OutputLogger.GetLogger("FeatureHttps");

    /// <summary>
    /// Returns a ConnectionCheckResult typed as object. Any exception, including a failed request,
    /// is logged and reported as ConnectionResult.Error.
    /// </summary>
    public object CheckClientConnection(string url)
    {
        try
        {
            // check settings
            var settingsResult = CheckDetailed();
            var defaultConfig = settingsResult.DefaultConfig;

            // CheckDetailed builds exactly one result for each CertType, so each of these lookups
            // finds its entry.
            var sslResult = settingsResult.CertificateResultList.Where(s => s.CertType == CertType.Ssl)
                .FirstOrDefault();
            var authServerCertResult = settingsResult.CertificateResultList
                .Where(s => s.CertType == CertType.ValidateServerSsl).FirstOrDefault();
            var clientToServerCertResult = settingsResult.CertificateResultList
                .Where(s => s.CertType == CertType.AuthClientToServer).FirstOrDefault();

            // The order of these checks decides which problem is reported when several
            // certificates are missing: SSL first, then server validation, then client-to-server
            // authentication.
            if (defaultConfig.UseClientToServerAuth && (!sslResult!.CertFound || !sslResult.AccessibleByCallingUser))
            {
                return new ConnectionCheckResult(ConnectionResult.SslCertMissing);
            }

            if (defaultConfig.UseValidateServerSslCheck &&
                (!authServerCertResult!.CertFound || !authServerCertResult.AccessibleByCallingUser))
            {
                return new ConnectionCheckResult(ConnectionResult.ValidateServerSllCertMissing);
            }

            if (defaultConfig.UseClientToServerAuth && (!clientToServerCertResult!.CertFound ||
                                                        !clientToServerCertResult.AccessibleByCallingUser))
            {
                return new ConnectionCheckResult(ConnectionResult.ClientToServerAuthCertMissing);
            }

            // Create test http client
            var uri = new Uri(url);
            // ServerCertificateCustomValidationCallback
            var useCustomValidation = defaultConfig.UseValidateServerSslCheck;
            // Stays empty when validation is off or the certificate was not found, and is passed
            // to the handler in that state.
            var authorizedCerts = new List<X509Certificate2>().ToList();
            if (useCustomValidation)
            {
                // Reads the store again because the CertificateResult entries from CheckDetailed
                // carry names and flags, not the certificate object.
                var res = GetHttpValidateServerSsl();
                if (res.Certificate != null)
                    authorizedCerts.Add(res.Certificate);
            }

            // Client certificates
            var clientToServerAuth = defaultConfig.UseClientToServerAuth;
            // Stays null when client-to-server authentication is off or its certificate is
            // missing.
            List<X509Certificate2>? clientCertificates = null;
            if (clientToServerAuth)
            {
                var clientToServerRes = GetHttpClientToServerCertificate();
                var cert = clientToServerRes.Certificate;

                if (cert != null) clientCertificates = [cert];
            }

            var innerHandler = HttpsClientDefaultHandler.Create(
                _logger, useCustomValidation, authorizedCerts, clientCertificates);

            // The using declaration disposes the client when the method leaves, on both return
            // paths.
            using var http = new HttpClient(innerHandler);
            http.BaseAddress = uri;

            const string testHttpsReq = "/api/Info/CurrentDateTime"; // some https https route
            // Blocks on the async call. A non-success status or a transport failure throws and
            // ends in the catch below, while a successful but empty body gives FailedToConnect.
            var result = http.GetStringAsync(testHttpsReq).Result;
            if (!string.IsNullOrEmpty(result))
            {
                return new ConnectionCheckResult(ConnectionResult.Ok);
            }
            else
            {
                return new ConnectionCheckResult(ConnectionResult.FailedToConnect);
            }
        }
        catch (Exception e)
        {
            _logger.LogError("CheckClientConnection exception: {message}", e.Message);
            return new ConnectionCheckResult(ConnectionResult.Error);
        }
    }


    /// <summary>
    /// Builds one entry per failing certificate in the form type-searchname=reason;, for example
    /// "Ssl-web=Notfound;Auth-client=Needsadminrights;". An unreachable store is reported as
    /// Needsadminrights only when the user is not an administrator; otherwise it counts as
    /// Notfound.
    /// </summary>
    public CertAutoCheckSimple Check()
    {
        var res = CheckDetailed();
        var allOk = true;
        var msg = string.Empty;

        var certList = res.CertificateResultList;
        foreach (var certificateResult in certList)
        {
            if (!certificateResult.CertFound || !certificateResult.AccessibleByCallingUser)
            {
                allOk = false;
                msg += $"{certificateResult.CertType}-{certificateResult.SearchName}";
                if (!certificateResult.AccessibleByCallingUser && !res.DefaultConfig.CallingUserIsAdmin)
                    msg += "=Needsadminrights";
                else
                    msg += "=Notfound";

                msg += ";";
            }
        }

        // The mixed-location marker is appended even when every certificate passed. Only a fully
        // clean, unmixed result is reduced to "-".
        if (res.DefaultConfig.MixedCurrentUserLocal)
            msg += "UseOnlyLocalAdminOrCurrentUserForAllCerts";
        else if (allOk)
            msg = "-";

        return new CertAutoCheckSimple(allOk, msg);
    }

    /// <summary>
    /// Fixes the order of the certificate list: SSL, auth, client-to-server, server validation.
    /// </summary>
    public AutoCheckCertificateResult CheckDetailed()
    {
        var defaultConfig = GetHttpsDefaultConfig();

        var list = new List<CertificateResult>
        {
            CheckSslCertificate(),
            CheckAuthCertificate(),
            CheckHttpClientToServerAuthCertificate(),
            CheckHttpsValidateCorrectServerSslCert()
        };

        var isAdmin = UserHelpers.CheckIsAdmin();
        var atLeastOneNeedsAdmin = list.Any(s => s.NeedsAdminRights);
        // Despite the name, this is a count. For example, with four certificates of which one
        // needs admin rights, the count is 1, so mixedUser is true; a count of 0 or 4 gives false.
        var allNeedAdmin = list.Count(s => s.NeedsAdminRights);
        var mixedUser = allNeedAdmin > 0 && !(allNeedAdmin == list.Count);

        // Each configured mode becomes true unless it is DontUse. The first two flags are both
        // taken from UseConfiguredCertificates.
        var defaultRes = new CertHttpsDefault(
            defaultConfig.UseConfiguredCertificates != UseCertificates.DontUse,
            defaultConfig.UseConfiguredCertificates != UseCertificates.DontUse,
            defaultConfig.UseCertificateAuthentication != UseCertificateAuthentication.DontUse,
            defaultConfig.UseHttpClientToServerAuthentication != UseHttpClientToServerAuthentication.DontUse,
            defaultConfig.UseValidateCorrectServerSslCert != UseValidateCorrectServerSslCert.DontUse,
            isAdmin,
            atLeastOneNeedsAdmin,
            mixedUser
        );

        return new AutoCheckCertificateResult(defaultRes, list);
    }

    private static HttpsDefaultConfig GetHttpsDefaultConfig()
    {
        return GetConfig<HttpsDefaultConfig>(HttpsDefaultConfig.DefaultRootKey);
    }

    /// <summary>
    /// The SSL section binds directly to HttpsStoreCertConfig, whereas the other sections wrap one
    /// in their Certificate property.
    /// </summary>
    public CertificateResult CheckSslCertificate()
    {
        var sslConfig = GetConfig<HttpsStoreCertConfig>(HttpsStoreCertConfig.DefaultRootKey);
        var (result, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(sslConfig, _logger);

        return GetResultFromCertificate(CertType.Ssl, result, foundBy, sslConfig);
    }

    public CertificateResult CheckAuthCertificate()
    {
        var authCertConfig = GetConfig<HttpsCertificateAuthenticationConfig>(
            HttpsCertificateAuthenticationConfig.DefaultRootKey);

        var (certificate, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(authCertConfig.Certificate, _logger);

        return GetResultFromCertificate(CertType.Auth, certificate, foundBy, authCertConfig.Certificate);
    }

    private CertificateResult CheckHttpsValidateCorrectServerSslCert()
    {
        var res = GetHttpValidateServerSsl();
        return GetResultFromCertificate(CertType.ValidateServerSsl, res.Certificate, res.FoundBy, res.ValConfig);
    }

    private HttpValidateServerSsl GetHttpValidateServerSsl()
    {
        var config = GetConfig<HttpsValidateCorrectServerSslCertConfig>(
                HttpsValidateCorrectServerSslCertConfig.DefaultRootKey)
            ;
        var (result, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(config.Certificate, _logger);

        return new HttpValidateServerSsl(result, foundBy, config.Certificate);
    }

    public CertificateResult CheckHttpClientToServerAuthCertificate()
    {
        var res = GetHttpClientToServerCertificate();
        return GetResultFromCertificate(CertType.AuthClientToServer, res.Certificate, res.FoundBy, res.AuthConfig);
    }


    private HttpClientToServer GetHttpClientToServerCertificate()
    {
        var config = GetConfig<HttpClientToServerAuthCertificateConfig>(
            HttpClientToServerAuthCertificateConfig.DefaultRootKey);

        var (result, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(config.Certificate, _logger);

        return new HttpClientToServer(result, foundBy, config.Certificate);
    }


    /// <summary>
    /// Maps a lookup outcome onto a CertificateResult. certMatch is simply whether a certificate
    /// came back, and the stored name is the extracted subject name or InvalidCertName when nothing
    /// was found.
    /// </summary>
    private static CertificateResult GetResultFromCertificate(
        CertType type,
        X509Certificate2? certificate,
        CertStore.FoundBy foundBy,
        HttpsStoreCertConfig config)
    {
        var certName = certificate?.Subject;
        var certMatch = certificate != null;

        // The instance is created without dependencies and used only for
        // ExtractCertificateNameFromSubject.
        var cmd = new HttpsCommands(null, null);

        if (certName is not null)
        {
            certName = cmd.ExtractCertificateNameFromSubject(certName);
        }
        else
            certName = CertificateResult.InvalidCertName;

        var configName = cmd.ExtractCertificateNameFromSubject(config.Subject);

        // True when the calling user may open the store location (always for CurrentUser,
        // LocalMachine only as administrator); it becomes AccessibleByCallingUser.
        var hasAdminRights =
            CertStore.CheckCertificateAccessNeedsAdmin(config.Location) != CertStore.NeedsAdmin.ErrorNeedAdmin;

        // Marks certificates configured for the machine store, as opposed to the current user's
        // store.
        var isLocal = config.Location == StoreLocation.LocalMachine;

        return new CertificateResult(type, certMatch, certName, Convert(foundBy), configName, config.Thumbprint,
            hasAdminRights, isLocal);
    }

    /// <summary>
    /// FoundBy values other than Thumbprint and Subject map to NotFound.
    /// </summary>
    private static CertMatch Convert(CertStore.FoundBy foundBy)
    {
        return foundBy switch
        {
            CertStore.FoundBy.Thumbprint => CertMatch.Thumbprint,
            CertStore.FoundBy.Subject => CertMatch.CertName,
            _ => CertMatch.NotFound
        };
    }

    /// <summary>
    /// Builds a new configuration and service provider on every call, so each check reads the
    /// current settings. If the section is missing, the bound options keep the default values of
    /// TConfig.
    /// </summary>
    private static TConfig GetConfig<TConfig>(string settingsRootKey) where TConfig : class
    {
        var setup = new HttpsCommandsConfiguration();
        var config = setup.InitConfiguration();
        var services = new ServiceCollection();
        var sct = config.GetSection(settingsRootKey);
        services.Configure<TConfig>(sct);
        var provider = services.BuildServiceProvider();
        var defaultConfig = provider.GetRequiredService<IOptions<TConfig>>().Value;
        return defaultConfig;
    }

    /// <summary>
    /// Keeps the certificate object together with how it was found and its config, so
    /// CheckClientConnection can use the certificate while the check methods turn the same data
    /// into a CertificateResult.
    /// </summary>
    internal record struct HttpValidateServerSsl(X509Certificate2? Certificate, CertStore.FoundBy FoundBy,
        HttpsStoreCertConfig ValConfig);

    internal record struct HttpClientToServer(X509Certificate2? Certificate, CertStore.FoundBy FoundBy,
        HttpsStoreCertConfig AuthConfig);
}
