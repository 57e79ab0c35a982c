/*
 * Implements the certificate operations the dispatcher calls. These are: creating a child
 * certificate signed by a root taken from the configured store or a PFX file, checking whether the
 * configured auth and SSL certificates are in their stores, writing a certificate into a store,
 * and building the default setup. Unless certificate authentication is DontUse, the default setup
 * reuses or creates a root, creates a new child in the child-root directory with a password file,
 * and optionally installs the child locally. It then creates an SSL certificate when the store
 * lacks one. The same CertConfig passes through these steps, and each step sets its certificate
 * type, and for root and SSL its name, before building.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Https.Adapters;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Helper;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
using Microsoft.Extensions.Logging;
using static System.Text.Json.JsonSerializer;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public partial class HttpsCommands
{
    /// <summary>
    /// Finds the root named by the auth certificate settings in appsettings, first by thumbprint
    /// and then by subject, and signs a child with it. Errors go to standard error and return
    /// ErrorOccurred.
    /// </summary>
    private HttpsCommandsResult CreateFromCurrentRoot(HttpsCommandLineParams p, ILogger? logger)
    {
        HttpsCertificateAuthenticationConfig readConfig = _httpsCommandsHelpers.GetConfigFromAppsettings(logger);
        if (!readConfig.IsValid)
        {
            Console.Error.WriteLine("Couldn't find valid authentification certificate settings in appsettings.json");
            return HttpsCommandsResult.ErrorOccurred;
        }

        HttpsAuthCertConfig authConfig = readConfig.Certificate;
        // The store is disposed in the finally block on every return path below, including the
        // early error returns.
        X509Store store = CertStore.OpenStoreBasedOnConfiguration(authConfig, logger);
        try
        {
            var jsonConfig = Serialize(authConfig);
            var currentRoot =
                CertStore.GetCertificateFromStoreByThumbprint(store, authConfig.Thumbprint);
            if (currentRoot == null)
            {
                Console.Error.WriteLine(
                    "Couldn't read certificate from store by thumbprint: " + jsonConfig + "\r\nFallback to search by subject");
                var subject = authConfig.Subject;
                currentRoot =
                    CertStore.GetCertificateFromStoreBySubject(store, subject);
            }

            if (currentRoot == null)
            {
                Console.Error.WriteLine("Couldn't read certificate from store: " + jsonConfig);
                return HttpsCommandsResult.ErrorOccurred;
            }

            string outputFileName;
            // When no output name was given, one is built from the root's friendly name and a
            // timestamp, for example MyRoot-<time>-child.pfx. It is written back into p because
            // the child is exported using p.OutputFileName.
            if (string.IsNullOrWhiteSpace(p.OutputFileName))
            {
                Console.WriteLine("\r\nWARNING: !!!outputfile name not specified - auto creating filename\r\n");
                outputFileName = currentRoot.FriendlyName + "-" + _httpsCommandsHelpers.GetDateTimeForFileName() + "-child.pfx";
                p.OutputFileName = outputFileName;
            }

            Console.Error.WriteLine("Create now a child certificate from: " + jsonConfig);
            HttpsCommandsResult result = CreateChildFrom(currentRoot, p, logger);
            // Set after creation so the result step receives the new child's file as
            // DumpCertificate, even when the name was generated above.
            p.DumpCertificate = p.OutputFileName;

            return _httpsCommandsHelpers.OutputCreateChildFromRootResult(p, result);
        }
        finally
        {
            store?.Dispose();
        }
    }

    private HttpsCommandsResult CreateChildFromFile(HttpsCommandLineParams p, ILogger? logger)
    {
        // The root is loaded with its private key from the PFX bytes using this password. A wrong
        // password raises CryptographicException from the X509Certificate2 constructor, which the
        // dispatcher turns into ErrorOccurred.
        var password = _httpsCommandsHelpers.ReadPassword(p.PasswordInputFileName, "root cert", false, logger);

        Console.WriteLine("Reading root certificate from file: " + p.CreateChildFrom);
        var fileName = p.CreateChildFrom;
        var rawData = _fileSystem.ReadAllBytes(fileName);
        var currentRoot = new X509Certificate2(rawData, password, X509KeyStorageFlags.DefaultKeySet);

        if (currentRoot == null)
        {
            Console.Error.WriteLine("Couldn't read certificate from file: " + fileName + "\r\n");
            return HttpsCommandsResult.ErrorOccurred;
        }

        Console.Error.WriteLine($"Create now a child certificate from read certificate: subject = {currentRoot.Subject} thumbprint = {currentRoot.Thumbprint} ");
        HttpsCommandsResult result = CreateChildFrom(currentRoot, p, logger);
        return _httpsCommandsHelpers.OutputCreateChildFromRootResult(p, result);
    }

    /// <summary>
    /// Reads the child's password, builds the child properties and lets NormalizeParameters adjust
    /// them against the root before signing. The chain is verified before anything is written, so a
    /// failed check exports nothing and returns ErrorOccurred.
    /// </summary>
    private HttpsCommandsResult CreateChildFrom(X509Certificate2 root, HttpsCommandLineParams p, ILogger? logger)
    {
        var passwordOutputFile = _httpsCommandsHelpers.ReadPassword(p.PasswordOutFileNameCreateChild, "child cert", false, logger);

        var childConfig = CommandLineHelper.GetCertificateProperties(p);
        _httpsCommandsHelpers.NormalizeParameters(root, p, childConfig);

        var certificate = InternalCreateChildFrom(root, p, passwordOutputFile, childConfig);
        var validationOk = ValidateAuthenticationCertificate.VerifyCertificateChain(root, certificate);

        if (!validationOk)
        {
            Console.Error.WriteLine("Certificate chain validation failed - couldn't create valid child certificate");
            return HttpsCommandsResult.ErrorOccurred;
        }

        Console.WriteLine("Certificate chain validation ok");

        Console.WriteLine("Exporting child certificate now: subject = " + certificate.Subject + " thumbprint = " + certificate.Thumbprint);
        ExportCertificate(p, passwordOutputFile, certificate, logger);
        return HttpsCommandsResult.CommandsHandled;
    }

    private X509Certificate2 InternalCreateChildFrom(X509Certificate2 certificateRoot, HttpsCommandLineParams p, string passwordOutputFile,
                                                     CertConfig childConfig)
    {
        // Any type other than ClientAuthAndSsl is forced to ClientAuth, so a child from this path
        // is never a root or SSL-only certificate; for example, Ssl becomes ClientAuth.
        if (!(childConfig.CertProps.CertificateType == CertificateRequestBuilder.CertificateTypes.ClientAuthAndSsl))
        {
            childConfig.CertProps = childConfig.CertProps with { CertificateType = CertificateRequestBuilder.CertificateTypes.ClientAuth };
        }

        var certificate = CreateCertificateFromCommandLine(p, passwordOutputFile, certificateRoot, childConfig);
        return certificate;
    }

    /// <summary>
    /// The certificate parameter is the issuer. DNS and IP defaults are rebuilt from p on each
    /// call.
    /// </summary>
    private X509Certificate2 CreateCertificateFromCommandLine(HttpsCommandLineParams p, string passwordOutputFile,
                                                              X509Certificate2 certificate, CertConfig childConfig)
    {
        CertificateBuilderDefault dnsAndIp = CommandLineHelper.GetDefaultSettings(p);
        return CertificateBuilder.CreateFrom(certificate, childConfig, passwordOutputFile, dnsAndIp);
    }

    //"HttpsAuth": {
    //    "Certificate": {
    //        "Subject": "CN=Test-HTTPS-API-AuthServer-child",
    private static bool CheckAuthCertificateInStore(ILogger? logger)
    {
        // Returns true only when the auth certificate settings from appsettings are valid and a
        // matching certificate is found. The settings are logged at Trace before the validity
        // check.
        var authConfig = HttpsDefaultConfigLoader.GetHttpsAuthCertificateConfigFromAppsettings();
        string jsonCertConfig = JsonSerializer.Serialize(authConfig.Certificate);
        logger?.LogTrace("Searching for auth certificate in store: {json}", jsonCertConfig);

        if (!authConfig.IsValid)
        {
            logger?.LogError("Invalid auth configuration in appsettings");
            return false;
        }

        var (cert, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(authConfig.Certificate, logger);

        if (cert != null)
        {
            logger?.LogInformation("Found auth certificate in store - found by: {getname}",
                Enum.GetName(typeof(CertStore.FoundBy), foundBy));
            return true;
        }

        // The not-found message depends on HttpsDefault:UseCertificateAuthentication: an error
        // normally, information when it is DontUse. The result is false in both cases.
        var config = HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings(null);
        if (!(config.UseCertificateAuthentication == UseCertificateAuthentication.DontUse))
            logger?.LogError("auth certificate not found in store");
        else
            logger?.LogInformation(
                "auth certificate not found in store and disabled in appsettings certificate default config HttpsDefault:UseCertificateAuthentication:'DontUse'");

        return false;
    }

    //"HttpsSslServer": {
    //    "Certificate": {
    //        "Subject": "CN=Test-HTTPS-API-SslServer",
    private bool CheckSslCertificateInStore(ILogger? logger)
    {
        // Unlike the auth check, the SSL settings get no validity test, and every outcome is
        // logged only at Trace.
        var sslCertificateConfig = HttpsDefaultConfigLoader.GetHttpsSslCertificateConfigFromAppsettings();
        string jsonCertConfig = JsonSerializer.Serialize(sslCertificateConfig);
        logger?.LogTrace("Searching for ssl certificate in store: {json}", jsonCertConfig);

        var (cert, foundBy) =
            CertStore.GetCertificateFromStoreByThumbOrSubject(sslCertificateConfig, logger);

        if (cert != null)
        {
            logger?.LogTrace("Found ssl certificate in store - found by: {getname}",
                Enum.GetName(typeof(CertStore.FoundBy), foundBy));
            return true;
        }

        logger?.LogTrace("Ssl certificate not found in store");
        return false;
    }

    private bool WriteCertificate(HttpsCommandLineParams commandLineParams, ILogger? logger = null)
    {
        // Reads the password for the input certificate file. It then hands the write mode, search
        // mode, store location, store name, file and key flags to CertificateWriter;
        // HandleStoreCommands ignores the returned bool.
        var passwordInputFile = _httpsCommandsHelpers.ReadPassword(commandLineParams.PasswordInputFileName, "new certificate", false, logger);

        // MachineKeySet puts the private key in the machine key container rather than the user
        // profile, and PersistKeySet keeps it after the loaded object is freed; Exportable is
        // added only on request so the key can be exported from the store later.
        var keyStorageFlags = X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet;
        if (commandLineParams.WriteCertExportable)
            keyStorageFlags |= X509KeyStorageFlags.Exportable;

        return CertificateWriter.WriteCertificate(commandLineParams.WriteCert,
            commandLineParams.SearchMode, commandLineParams.StoreLocation,
            commandLineParams.StoreName, commandLineParams.CertificateInputFileName, passwordInputFile, keyStorageFlags, logger);
    }

    /// <summary>
    ///     Updated AutoCert to create child root and ssl cert
    /// </summary>
    public HttpsCommandsResult CreateDefaultCertificateConfigCommand(HttpsCommandLineParams commandLineParams,
                                                                     ILogger? logger)
    {
        var dnsAndIp = CommandLineHelper.GetDefaultSettings(commandLineParams);
        var config = CommandLineHelper.GetCertificateProperties(commandLineParams);

        // Both stores are checked first so the password prompt can be skipped when the root and
        // SSL certificates already exist; passwordSslAndRoot then stays empty.
        bool sslCert = CheckSslCertificateInStore(logger);
        bool authCert = CheckAuthCertificateInStore(logger);

        string passwordSslAndRoot = string.Empty;
        if (sslCert && authCert)
        {
            logger?.LogTrace("All certificates (ssl & root) already installed continue without password");
        }
        else
        {
            string certType;
            // The label names only what is missing. SSL present with auth missing asks for the
            // root certificate password, the reverse asks for the SSL one, and neither present
            // asks for both.
            if (sslCert && !authCert)
                certType = "root certificate";
            else if (!sslCert && authCert)
                certType = "ssl certificate";
            else
                certType = "ssl & root certificate";

            passwordSslAndRoot =
                _httpsCommandsHelpers.ReadPassword(commandLineParams.PasswordInputFileName, certType,
                    false, logger);
        }

        // The child password is read on every call, since a new child is created whenever
        // certificate authentication is not DontUse.
        var passwordNewChild =
            _httpsCommandsHelpers.ReadPassword(commandLineParams.PasswordOutFileNameCreateChild,
                "new child certificate", false, logger);
        var outputFileName = commandLineParams.OutputFileName;
        var export = commandLineParams.ExportFlag;
        // CommandAutoClientCertInstall selects AutoInstallChildLocally. The output name may still
        // hold placeholders such as {subject}, which are resolved once the child exists.
        var childFlags = commandLineParams.CommandAutoClientCertInstall
            ? ChildCertCreationFlags.AutoInstallChildLocally
            : ChildCertCreationFlags.Default;
        var outputChildCert = new ChildCertConfig(outputFileName, childFlags);

        // The private overload returns true or rethrows its exception to this method's caller.
        return CreateDefaultCertificateConfigCommand(dnsAndIp, config, passwordSslAndRoot, passwordNewChild,
                outputChildCert, export, commandLineParams.CertificateUsage, logger)
            ? HttpsCommandsResult.CommandsHandled
            : HttpsCommandsResult.ErrorOccurred;
    }

    private bool CreateDefaultCertificateConfigCommand(CertificateBuilderDefault dnsAndIp, CertConfig config,
                                                       string passwordSslAndRoot, string passwordNewChild, ChildCertConfig childCertConfig,
                                                       ExportFlag export, CertificateUsageTypes certificateUsage, ILogger? logger)
    {
        try
        {
            logger?.LogInformation($"Creating certificate default config");

            HttpsDefaultConfig httpsConfigAppSettings =
                HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings(null);

            if (!(httpsConfigAppSettings.UseCertificateAuthentication ==
                  UseCertificateAuthentication.DontUse))
            {
                var authConfig = HttpsDefaultConfigLoader.GetHttpsAuthCertificateConfigFromAppsettings();
                // Example: auth subject "CN=Test-HTTPS-API-AuthServer" names the root
                // Test-HTTPS-API-AuthServer, and the child later becomes
                // child-Test-HTTPS-API-AuthServer.
                config.CertInfo.CertificateName = ExtractCertificateNameFromSubject(authConfig.Certificate.Subject);
                bool exportRoot = export.HasFlag(ExportFlag.ExportRoot);
                // exportRoot only matters when a new root is created; a root loaded from the store
                // is not exported here.
                var rootCertificate = CreateNewRootCertOrLoadExistingOne(dnsAndIp, ref config, passwordSslAndRoot, logger, authConfig, exportRoot);
                
                var origOutputFileName = childCertConfig.OutputFileName;
                var (childDir, childFileName, childFileNameWithPath, certificateChild) =
                    CreateChildCertificate(dnsAndIp, config, passwordNewChild, logger, origOutputFileName, rootCertificate);

                // Local installation happens before the files are written, so an exception there
                // leaves no child PFX or password file.
                if(childCertConfig.ChildFlags.HasFlag(ChildCertCreationFlags.AutoInstallChildLocally))
                {
                    AutomaticallyInstallChildLocally(certificateChild, new StoreInfo(authConfig.Certificate.Location, authConfig.Certificate.Store), logger);
                }

                // The root's public key is written as a JSON web key named after the root's CN,
                // whether the root was created or loaded.
                ExportPublicKeyAsJsonWebKey(rootCertificate, logger);
                // The child PFX and its plain-text password file both go into the child-root
                // directory.
                ExportCertificateWithPassword(childFileNameWithPath, passwordNewChild, certificateChild, false, logger);
                WritePasswordFile(passwordNewChild, logger, childDir, childFileName, childFileNameWithPath);

                // NotSet and ClientAuthAndSsl also ensure an SSL certificate signed by the root;
                // any other usage skips SSL.
                if (certificateUsage == CertificateUsageTypes.NotSet ||
                    certificateUsage == CertificateUsageTypes.ClientAuthAndSsl)
                {
                    bool exportSsl = export.HasFlag(ExportFlag.ExportSsl);
                    LoadExistingOrCreateNewSsl(rootCertificate, dnsAndIp, config, passwordSslAndRoot, exportSsl, logger);
                }
            }
            else
            {
                logger?.LogDebug("Omitting certificate root and child creation due to appsettings configuration = don't use");
                logger?.LogDebug("!!! CREATE SSL Certificate WITHOUT path too root certificate !!!");
                bool exportSsl = export.HasFlag(ExportFlag.ExportSsl);
                // Passing null makes LoadExistingOrCreateNewSsl build the SSL certificate with
                // Create instead of signing it with a root.
                LoadExistingOrCreateNewSsl(null, dnsAndIp, config, passwordSslAndRoot, exportSsl, logger);
            }

            return true;
        }
        catch (Exception ex)
        {
            // The exception is logged and rethrown. When reached through
            // ParseCommandLineAndExecuteCommands, SystemException-derived ones end as
            // ErrorOccurred there.
            logger?.LogError("Exception in CreateDefaultCertificateConfigCommand - {message}", ex.Message);
            throw;
        }
    }

    private static void AutomaticallyInstallChildLocally(X509Certificate2 certificateChild, StoreInfo storeInfo, ILogger? logger)
    {
        // Older certificates with the child's subject are removed from the configured auth store
        // before the new child is written.
        logger?.LogInformation("Automatically install/overwrite child certificate in local store: store-loc: {storelocation} store-name: {storename} certname: {certname}", 
            storeInfo.Location, storeInfo.StoreName, certificateChild.Subject);
        // The null third argument is passed as given to GetStoreObject. The using block disposes
        // the store after both the cleanup and the write.
        using (var store = CertificateWriter.GetStoreObject(storeInfo.Location, storeInfo.StoreName, null))
        {
            if (store is X509CertStore certStore)
            {
                var openedStore = certStore.Store;
                try
                {
                    var targetSubject = certificateChild.Subject;
                    // Subjects must match exactly, case and spacing included, while thumbprints
                    // are compared ignoring case, so the new child itself is kept if already
                    // present.
                    var oldClientCerts = openedStore.Certificates
                        .Cast<X509Certificate2>()
                        .Where(c => c.Subject.Equals(targetSubject) &&
                                    !string.Equals(c.Thumbprint, certificateChild.Thumbprint, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                    foreach (var old in oldClientCerts)
                    {
                        logger?.LogInformation("Removing old client certificate with same subject from store: {subject} thumbpr={thumb}", old.Subject, old.Thumbprint);
                        openedStore.Remove(old);
                    }
                }
                catch (Exception ex)
                {
                    // Cleanup failures are only logged and the write below still runs. Stores that
                    // are not X509CertStore skip cleanup entirely.
                    logger?.LogWarning(ex, "Failed during duplicate cleanup for subject: {subject}", certificateChild.Subject);
                }
            }

            // Written with WriteMode.Overwrite and subject search, unlike the IfNotExist writes
            // used for the root and SSL certificates.
            CertificateWriter.WriteCertificate(WriteMode.Overwrite, SearchMode.SearchBySubject, store,
                certificateChild, logger);
        }
    }

    /// <summary>
    /// Does nothing when the SSL certificate from appsettings is already in the store, and does not
    /// export it either. Otherwise it sets type Ssl, builds the certificate (signed by
    /// rootCertificate when one is given), optionally exports it and writes it to the configured
    /// store.
    /// </summary>
    private void LoadExistingOrCreateNewSsl(X509Certificate2 rootCertificate, CertificateBuilderDefault dnsAndIp, CertConfig config,
                                                     string passwordSslAndRoot,
                                                     bool exportSsl, ILogger? logger)
    {
        HttpsStoreCertConfig httpsConfigAppSettings = HttpsDefaultConfigLoader.GetHttpsSslCertificateConfigFromAppsettings();
        // The name is set before the store check, although it is only used when a new certificate
        // is built. For example, subject "CN=Test-HTTPS-API-SslServer" gives
        // Test-HTTPS-API-SslServer.
        config.CertInfo.CertificateName = ExtractCertificateNameFromSubject(httpsConfigAppSettings.Subject);

        var certFromStore = CheckSslCertificateInStore(logger);
        if (!certFromStore)
        {
            config.CertProps = config.CertProps with { CertificateType = CertificateRequestBuilder.CertificateTypes.Ssl };

            logger?.LogInformation("Creating new ssl certificate with name {name} - derived from root = [{derivedFromRoot}]", config.CertInfo.CertificateName, rootCertificate != null);
            X509Certificate2 sslCertificate = rootCertificate == null
                ? CertificateBuilder.Create(config, passwordSslAndRoot, dnsAndIp, null, logger)
                : CertificateBuilder.CreateFrom(rootCertificate, config, passwordSslAndRoot, dnsAndIp, null, logger);

            // Export writes ssl-cert.pfx and ssl-cert.pfx.password.txt; the latter holds the
            // password as plain text.
            if (exportSsl)
            {
                ExportCertificateWithPassword(_exportSslDefaultFileName, passwordSslAndRoot, sslCertificate);
                _fileSystem.WriteAllText(_exportSslDefaultFileName + "." + PasswordFileNameExtension,
                    passwordSslAndRoot);
            }

            //create ssl config in store
            using (IX509CertStore store = CertificateWriter.GetStoreObject(httpsConfigAppSettings.Location, httpsConfigAppSettings.Store))
            {
                // IfNotExist with subject search; the store check above found no SSL certificate.
                CertificateWriter.WriteCertificate(WriteMode.IfNotExist, SearchMode.SearchBySubject, store, sslCertificate, logger);
            }
        }
    }

    /// <summary>
    /// Takes config by ref, so the type set here is seen through the caller's variable. Returns the
    /// root either newly created and written to the auth store, or read back from that store.
    /// </summary>
    private X509Certificate2 CreateNewRootCertOrLoadExistingOne(CertificateBuilderDefault dnsAndIp, ref CertConfig config,
                                                                string passwordSslAndRoot, ILogger? logger,
                                                                HttpsCertificateAuthenticationConfig authConfig, bool exportRoot)
    {
        //create new root certificate if none is in the store
        config.CertProps = config.CertProps with { CertificateType = CertificateRequestBuilder.CertificateTypes.RootSigningCertificate };
        // The same check used for reporting decides between creating and loading, so an invalid
        // auth config also leads to a new root.
        bool certFromStore = CheckAuthCertificateInStore(logger);

        X509Certificate2 rootCertificate;
        if (!certFromStore)
        {
            logger?.LogInformation("No auth certificate found in store - create new one");
            rootCertificate = CertificateBuilder.Create(config, passwordSslAndRoot, dnsAndIp, null, logger);

            if (exportRoot)
            {
                // root-cert.pfx and root-cert.pfx.password.txt are written only for a newly
                // created root, the latter holding the password as plain text.
                ExportCertificateWithPassword(_exportRootDefaultFileName, passwordSslAndRoot, rootCertificate);
                _fileSystem.WriteAllText(_exportRootDefaultFileName + "." + PasswordFileNameExtension,
                    passwordSslAndRoot);
            }

            //create root and write to store
            using (IX509CertStore store = CertificateWriter.GetStoreObject(authConfig.Certificate.Location, authConfig.Certificate.Store))
            {
                CertificateWriter.WriteCertificate(WriteMode.IfNotExist, SearchMode.SearchBySubject, store, rootCertificate, logger);
            }
        }
        else
        {
            var config2 = authConfig.Certificate;
            var json = JsonSerializer.Serialize(config2);
            logger?.LogInformation("\r\nReading current root from store: {jsonConfig}", json);

            // An existing root is found by thumbprint first and then by subject, like the check
            // above; if neither lookup finds it, an exception is thrown.
            var (storeRoot, _) = CertStore.GetCertificateFromStoreByThumbOrSubject(config2, logger);
            // ArgumentNullException derives from SystemException, so this failure is logged by the
            // caller's catch and ends as ErrorOccurred in the dispatcher.
            rootCertificate =
                storeRoot ??
                throw new ArgumentNullException("Couldn't read root certificate from " + json);
        }

        return rootCertificate;
    }

    private (string? childDir, string childFileName, string childFileNameWithPath, X509Certificate2 certificateChild) CreateChildCertificate(CertificateBuilderDefault dnsAndIp, CertConfig config,
                                                                                                                               string passwordNewChild, ILogger? logger,
                                                                                                                               string origFileName, X509Certificate2 certificateAuth)
    {
        //create client cert based on root config
        config.CertProps = config.CertProps with { CertificateType = CertificateRequestBuilder.CertificateTypes.ClientAuth };

        // Only the file part of the requested output is kept and ".pfx" is appended. For example,
        // "out/{subject}-{hostname}" becomes {subject}-{hostname}.pfx inside child-root, and an
        // empty name gives just ".pfx" before substitution.
        string childFileName = Path.GetFileName(origFileName);
        var childDir = DefaultRootChildDir;
        // The directory is checked and created through System.IO directly, while the password file
        // is written through _fileSystem.
        if (!Directory.Exists(childDir))
            Directory.CreateDirectory(childDir);

        childFileName += ".pfx";
        // childDir is the non-empty child-root constant, so the combined path is the one taken.
        var childFileNameWithPath = string.IsNullOrWhiteSpace(childDir) ? childFileName : Path.Combine(childDir, childFileName);
        logger?.LogInformation("Creating child: {childFileName}", childFileNameWithPath);

        //create child certificate with root
        string configCert = Serialize(
            config.CertInfo); //deep copy clone serialize cert info (byval)
        var certfyConfig = Deserialize<SslCertificateCreateConfig>(configCert);
        if (certfyConfig == null)
        {
            string msg = "Failed to copy cert info to create child";
            logger?.LogError("{error}", msg);
            throw new ArgumentNullException(msg);
        }

        // The prefix goes onto the copy, so config.CertInfo keeps the root's name. A null
        // deserialization result is logged and thrown as ArgumentNullException.
        certfyConfig.CertificateName = "child-" + certfyConfig.CertificateName;
        var configChild =
            new CertConfig(config.CertProps,
                certfyConfig);

        X509Certificate2 certificateChild =
            CertificateBuilder.CreateFrom(certificateAuth, configChild, passwordNewChild, dnsAndIp);

        // Placeholders are resolved only now because {subject} needs the CN of the created child.
        childFileName = ReplaceCertificateParams(childFileName, certificateChild);
        childFileNameWithPath = ReplaceCertificateParams(childFileNameWithPath, certificateChild);

        return (childDir, childFileName, childFileNameWithPath, certificateChild);
    }

    /// <summary>
    /// Example: "child-Test.pfx" gives "child-Test.pfx.$password.txt".
    /// </summary>
    public static string PasswordFileName(string fileName) => fileName + ".$" + PasswordFileNameExtension;
    /// <summary>
    /// Writes the child password as plain text next to the child PFX. The last parameter is used
    /// only in the log message.
    /// </summary>
    private void WritePasswordFile(string passwordNewChild, ILogger? logger, string? origPath, string childName, string childFileName)
    {
        string childDir = origPath; //all in the same directory 
        string childFileNamePassword = PasswordFileName(childName);
        string childFileNamePasswordWithPath = string.IsNullOrWhiteSpace(childDir) ? childFileNamePassword : Path.Combine(childDir, childFileNamePassword);

        logger?.LogInformation("Writing password to file {childPasswordFileName}", childFileNamePasswordWithPath);
        _fileSystem.WriteAllText(childFileNamePasswordWithPath, passwordNewChild);

        logger?.LogInformation("Now copy file [{childFileName}] to client user certificate store and use password in {childPasswordFileName}", childFileName, childFileNamePasswordWithPath);
        logger?.LogInformation("Delete both files and store them in a secure place");
    }

    /// <summary>
    /// Takes the text after the first CN= up to the next comma, semicolon or caret. Spaces around =
    /// are allowed, but the match is case-sensitive. For example, "CN = Test-HTTPS-API-SslServer,
    /// O=Org" gives "Test-HTTPS-API-SslServer", and a subject without CN is returned unchanged.
    /// </summary>
    public string ExtractCertificateNameFromSubject(string subject)
    {
        var regex = new System.Text.RegularExpressions.Regex("CN\\s*=\\s*(?<certname>[^,^;]*)");
        var match = regex.Match(subject);
        if (!match.Success)
            return subject;
        var cert = match.Groups["certname"];
        return cert.Value;
    }

    /// <summary>
    /// Runs every requested store action in turn rather than stopping at the first. The check and
    /// write results are not used; only whether any action was requested decides between
    /// CommandsHandled and NoCommands.
    /// </summary>
    private HttpsCommandsResult HandleStoreCommands(HttpsCommandLineParams commandLineParams, ILogger logger)
    {
        bool handled = false;
        if (commandLineParams.CheckSslCertificateInStore)
        {
            handled = true;
            CheckSslCertificateInStore(logger);
        }

        if (commandLineParams.CheckAuthCertificateInStore)
        {
            handled = true;
            CheckAuthCertificateInStore(logger);
        }

        if (commandLineParams.WriteCert != Helper.WriteMode.None)
        {
            handled = true;
            WriteCertificate(commandLineParams, logger);
        }

        return handled ? HttpsCommandsResult.CommandsHandled : HttpsCommandsResult.NoCommands;
    }
}
