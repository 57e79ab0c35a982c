/*
 * Turns a list of command-line arguments into one certificate operation and runs it. The first
 * matching check wins, so disabling configured certificates, the auto checks and client
 * installation are tested before any certificate command. For certificate commands, the autocert
 * shortcuts are first expanded into extra arguments. The list is then parsed once into
 * HttpsCommandLineParams, which drives store handling, default config creation, help, child
 * creation, dumping or a new certificate. New certificates are exported as password-protected PFX
 * files through the helper and file system set up in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Https.Adapters;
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
    /// Fixed file names used when the default config command exports a newly created root or SSL
    /// certificate. Each export also gets a password file named by appending a dot and
    /// PasswordFileNameExtension.
    /// </summary>
    private const string _exportRootDefaultFileName = "root-cert.pfx";
    private const string _exportSslDefaultFileName = "ssl-cert.pfx";

    private readonly ILogger? _logger;
    private readonly IFileSystem _fileSystem;
    private readonly HttpsCommandsHelpers _httpsCommandsHelpers;

    /// <summary>
    /// Shared suffix for password files. Root and SSL exports append it after a dot, while
    /// PasswordFileName appends it after ".$".
    /// </summary>
    public static string PasswordFileNameExtension => "password.txt";

    /// <summary>
    /// Relative directory where the default config command places the child certificate and its
    /// password file.
    /// </summary>
    public static string DefaultRootChildDir => "child-root";

    /// <summary>
    /// Both parameters are optional. Without a file system a new FileSystem is used, and the helper
    /// is built on that same instance, so reads and writes share one implementation.
    /// </summary>
    public HttpsCommands(ILogger? logger = null, IFileSystem? fileSystem = null)
    {
        _logger = logger;
        _fileSystem = fileSystem?? new FileSystem();
        _httpsCommandsHelpers = new HttpsCommandsHelpers(_fileSystem);
    }

    /// <summary>
    /// Returns NoCommands when none of the command checks match, and CommandsHandled or
    /// ErrorOccurred otherwise. Exceptions derived from SystemException are logged and turned into
    /// ErrorOccurred; any other exception propagates to the caller.
    /// </summary>
    public HttpsCommandsResult ParseCommandLineAndExecuteCommands(
        IEnumerable<string> environmentArgs)
    {
        try
        {
            var arguments = new FeatureHttpCommandLineArguments();

            // Checked first, so this request returns before any other command is looked at and
            // without logging anything.
            if (FeatureHttpCommandLineArguments.HasDisableConfiguredCertificatesCommand(environmentArgs))
            {
                return HttpsCommandsResult.DisableConfiguredCertificates;
            }

            if (FeatureHttpCommandLineArguments.HasAutoCheckCommand(environmentArgs))
            {
                var result = new HttpsCommand.AutoCheck.AutoCheckCertificateSettings().Check();
                return OutputToLoggerAndReturnResult(result);
            }

            // chName comes back from the check and is used as a prefix. The first parsed command
            // whose name starts with it supplies its Param as the URL.
            if (FeatureHttpCommandLineArguments.HasAutoCheckConnection(environmentArgs, out var chName))
            {
                string? url = string.Empty;
                var l = FeatureHttpCommandLineArguments.GetCommands(environmentArgs);
                foreach(var item in l)
                {
                    if (item.Name.StartsWith(chName))
                    {
                        url = item.Param;
                        break;
                    }
                }
                // A missing or empty URL is logged as the JSON string "error:urlMissing". The
                // helper's CommandsHandled result is discarded and ErrorOccurred is returned
                // instead.
                if(string.IsNullOrEmpty(url))
                {
                    OutputToLoggerAndReturnResult("error:urlMissing");
                    return HttpsCommandsResult.ErrorOccurred;
                }

                var result =
                    new HttpsCommand.AutoCheck.AutoCheckCertificateSettings().CheckClientConnection(url!);
                return OutputToLoggerAndReturnResult(result);
            }

            if (FeatureHttpCommandLineArguments.HasDetailedAutoCheckCommand(environmentArgs))
            {
                var result = new HttpsCommand.AutoCheck.AutoCheckCertificateSettings().CheckDetailed();
                return OutputToLoggerAndReturnResult(result);
            }

            if (FeatureHttpCommandLineArguments.HasClientInstallCertCommand(environmentArgs))
            {
                // The arguments are parsed here only to obtain ClientCertPath. The result is
                // CommandsHandled whenever Install returns without throwing.
                HttpsCommandLineParams p2 = ParseCommandLineParams.Parse(environmentArgs);
                InstallClientCert cert =
                    new InstallClientCert(p2.ClientCertPath, _logger);
                cert.Install();
                return OutputToLoggerAndReturnResult(HttpsCommandsResult.CommandsHandled);
            }

            if (FeatureHttpCommandLineArguments.HasCertificateCommands(environmentArgs))
            {
                // Logs the appsettings HttpsDefault section at Debug level before any certificate
                // work, so the loaded settings can be compared with what the command then does.
                OutputDebuggingInfoAppsettingsCertificateConfig();

                // Expansion must come before parsing and before the checks below. autocert and
                // autocertexport add createdefaultcertificateconfig, so they route to
                // CreateDefaultCertificateConfigCommand unless store commands are also present.
                environmentArgs = CheckAndAppendParamsForAutoCert(environmentArgs);
                HttpsCommandLineParams commandLineParams = ParseCommandLineParams.Parse(environmentArgs);

               bool onlyCertTextOutput = commandLineParams.OnlyCertTextOutput;
               var logger = GetLogger(false);

                // The order of the following checks sets precedence when several are given; for
                // example, a store command together with help runs only the store command.
                if (FeatureHttpCommandLineArguments.HasStoreCommands(environmentArgs))
                {
                    return HandleStoreCommands(commandLineParams, logger);
                }

                if (FeatureHttpCommandLineArguments.HasCreateDefaultCertificateConfig(environmentArgs))
                {
                    return CreateDefaultCertificateConfigCommand(commandLineParams, logger);
                }

                if (commandLineParams.Help)
                {
                    _httpsCommandsHelpers.OutputCommandLineParameters();
                    return HttpsCommandsResult.CommandsHandled;
                }

                if (commandLineParams.CreateChildFromCurrentRoot)
                {
                    return CreateFromCurrentRoot(commandLineParams, logger);
                }

                if (!string.IsNullOrWhiteSpace(commandLineParams.DumpCertificate))
                {
                    return _httpsCommandsHelpers.DumpCertificate(commandLineParams, false, logger);
                }

                if (!string.IsNullOrWhiteSpace(commandLineParams.CreateChildFrom))
                {
                    return CreateChildFromFile(commandLineParams, logger);
                }

                // Plain certificate creation is the fallback and needs a name. A missing one is
                // rejected before anything is built.
                if (string.IsNullOrEmpty(commandLineParams.CertificateName))
                {
                    logger?.LogError("Createcertificate - invalid or missing cert name");
                    return HttpsCommandsResult.ErrorOccurred;
                }

                return CreateNewCertificate(commandLineParams, logger);
            }

            return HttpsCommandsResult.NoCommands;
        }
        catch (Exception e) when (e is SystemException)
        {
            // Only SystemException-derived failures reach here, such as CryptographicException or
            // the ArgumentNullException thrown when a root cannot be read. Control then falls
            // through to ErrorOccurred.
            var logger = GetLogger(false);
            logger?.LogError("Exception in handling https commands: {message}", e.Message);
        }

        return HttpsCommandsResult.ErrorOccurred;
    }

    /// <summary>
    /// With true, the injected logger is ignored and a separate FeatureHttps logger is requested
    /// with its flag set. With false, the injected logger is used when present. Every call in this
    /// class passes false.
    /// </summary>
    private ILogger GetLogger(bool dontWriteToConsole=false)
    {
        if(dontWriteToConsole)
            return OutputLogger.GetLogger("FeatureHttps", true);

        return _logger ?? OutputLogger.GetLogger("FeatureHttps", false);
    }

    /// <summary>
    ///     extremly dirty just - needed to ensure which appsettings configs are loaded and which are ignored
    /// </summary>
    private void OutputDebuggingInfoAppsettingsCertificateConfig()
    {
        var tempLogger = GetLogger(false);
        var httpsConfigAppSettings = HttpsDefaultConfigLoader.GetHttpsDefaultConfigFromAppsettings(tempLogger);
        var options = new JsonSerializerOptions() { WriteIndented = true };
        var json = Serialize(httpsConfigAppSettings, options);
        tempLogger?.LogDebug("HttpsDefault:\r\n" + json);
    }

    /// <summary>
    /// Serializes any result object as indented JSON at Information level and always reports
    /// CommandsHandled, so a caller that needs another result must ignore the return value.
    /// </summary>
    private HttpsCommandsResult OutputToLoggerAndReturnResult(object result)
    {
        var tempLogger = GetLogger(false);
        var options = new JsonSerializerOptions() { WriteIndented = true };
        tempLogger?.LogInformation(Serialize(result, options));
        return HttpsCommandsResult.CommandsHandled;
    }

    /// <summary>
    /// Arguments added by autocert: the default config command, an output name template whose
    /// {subject} part is later replaced with the child's CN, and auto for both password files.
    /// </summary>
    private string[] GetAutoCertDefaultCommandsAutoCert()
    {
        return new string[]
        {
            "createdefaultcertificateconfig",
            "OutFilename={subject}-{hostname}",
            "PasswordFilenameNewChild=auto",  
            "PasswordFilename=auto"  
        };
    }

    /// <summary>
    /// The same list as autocert plus exportall, so the export flag is also set.
    /// </summary>
    private string[] GetAutoCertDefaultCommandsAutoCertExport()
    {
        return GetAutoCertDefaultCommandsAutoCert().Append("exportall").ToArray();
    }

    /// <summary>
    /// Adds Certificateusage=ClientAuthAndSsl only when no argument contains "certificateusage"
    /// anywhere, ignoring case. For example, ["autocert"] gains it, but ["autocert",
    /// "CertificateUsage=Ssl"] does not.
    /// </summary>
    private IEnumerable<string> AddDefaultCertificateUsageCommandAutoCert(IEnumerable<string> environmentArgs)
    {
        if (environmentArgs.All(s => !s.Contains("certificateusage", StringComparison.OrdinalIgnoreCase)))
        {
            environmentArgs = environmentArgs.Append("Certificateusage=ClientAuthAndSsl");
        }

        return environmentArgs;
    }

    /// <summary>
    /// Both triggers must equal the whole argument, ignoring case. Union removes exact duplicates:
    /// a default the user already typed is not repeated, duplicate user arguments collapse to one,
    /// and a user value with different text stays next to the default.
    /// </summary>
    private IEnumerable<string> CheckAndAppendParamsForAutoCert(IEnumerable<string> environmentArgs)
    {
        if (environmentArgs.Any(s => s.Equals("autocert", StringComparison.OrdinalIgnoreCase)))
        {
            environmentArgs = environmentArgs.Union(GetAutoCertDefaultCommandsAutoCert());
            environmentArgs = AddDefaultCertificateUsageCommandAutoCert(environmentArgs);
        }

        if (environmentArgs.Any(s => s.Equals("autocertexport", StringComparison.OrdinalIgnoreCase)))
        {
            environmentArgs = environmentArgs.Union(GetAutoCertDefaultCommandsAutoCertExport());
            environmentArgs = AddDefaultCertificateUsageCommandAutoCert(environmentArgs);
        }

        return environmentArgs;
    }

    /// <summary>
    /// Properties and DNS/IP defaults come from CommandLineHelper and the password from the input
    /// password file. The certificate is then exported, hints are printed, and AutoConfig runs with
    /// the in-memory certificate.
    /// </summary>
    private HttpsCommandsResult CreateNewCertificate(HttpsCommandLineParams commandLineParams, ILogger? logger)
    {
        var config = CommandLineHelper.GetCertificateProperties(commandLineParams);
        string jsonConfig = Serialize(config);
        logger?.LogInformation("Creating {certusage} certificate: {json} using default settings: {defaults}", 
            commandLineParams.CertificateUsage, jsonConfig, !commandLineParams.NoDefaultSettings);

        // These messages are informational only; the DNS entries themselves come from
        // GetDefaultSettings below.
        if (!commandLineParams.NoDefaultSettings)
        {
            logger?.LogInformation("Adding by default dns of local machine with local host: {machinename}.localhost", Environment.MachineName);
            logger?.LogInformation("Adding by default dns of local machine:                 {machinename}", Environment.MachineName);
        }

        var dnsAndIp = CommandLineHelper.GetDefaultSettings(commandLineParams);

        var passwordInputFile = _httpsCommandsHelpers.ReadPassword(commandLineParams.PasswordInputFileName, "new certificate", false, logger);

        var certificate =
            CertificateBuilder.Create(config, passwordInputFile, dnsAndIp, null, logger);

        var outputFile = ExportCertificate(commandLineParams, passwordInputFile, certificate, logger);
        _httpsCommandsHelpers.OutputHelpfulHints(outputFile, commandLineParams.CertificateUsage, logger);

        _httpsCommandsHelpers.AutoConfig(commandLineParams, certificate);

        return HttpsCommandsResult.CommandsHandled;
    }

    /// <summary>
    /// Returns the file name actually used, which OutputHelpfulHints needs when OutputFileName was
    /// empty.
    /// </summary>
    private string ExportCertificate(HttpsCommandLineParams commandLineParams, string password, X509Certificate2 certificate, ILogger? logger = null)
    {
        var outputFileName = AutogenerateFileNameIfNullOrEmpty(certificate, logger,
            commandLineParams.OutputFileName);
        ExportCertificateWithPassword(outputFileName, password, certificate, false, logger);

        return outputFileName;
    }

    /// <summary>
    /// Example: subject "CN=Test-HTTPS-API-SslServer, O=Org" with no given name yields
    /// "Test-HTTPS-API-SslServer.pfx". A subject without CN is used whole, giving for example
    /// "O=Org.pfx".
    /// </summary>
    private string AutogenerateFileNameIfNullOrEmpty(X509Certificate2 certificate, ILogger? logger,
                                                     string outputFileName)
    {
        if (string.IsNullOrEmpty(outputFileName))
        {
            string? sub = ExtractCertificateNameFromSubject(certificate.Subject);
            string? sn = sub + ".pfx";
            outputFileName = sn;
            logger?.LogWarning("No file name specified for certificate - auto generating file name: {outputFileName}", outputFileName);
        }

        return outputFileName;
    }

    /// <summary>
    /// Only the {subject} placeholder is replaced, using the certificate's CN; any other
    /// placeholder in the name is left as it is.
    /// </summary>
    private string ReplaceCertificateParams(string outputFileName, X509Certificate2 certificate)
    {
        string? sub = ExtractCertificateNameFromSubject(certificate.Subject);
        outputFileName = outputFileName.Replace("{subject}", sub);
        return outputFileName;
    }

    /// <summary>
    /// The name is always derived from the subject because an empty name is passed, and every
    /// ".pfx" in it becomes ".key". For example, a root with CN Test-Root gives Test-Root.key. Only
    /// the public key is serialized.
    /// </summary>
    private void ExportPublicKeyAsJsonWebKey(X509Certificate2 certificate, ILogger? logger = null)
    {
        var outputFileName = AutogenerateFileNameIfNullOrEmpty(certificate, logger, "");
        outputFileName = outputFileName.Replace(".pfx", ".key");

        var publicJwk = JwkCertificateManager.GetPublicJwkFromCertificate(certificate);
        var jsonWebKeyString = JsonSerializer.Serialize(publicJwk, new JsonSerializerOptions {WriteIndented = true});
        _httpsCommandsHelpers.WriteToConsoleOrFile(outputFileName, jsonWebKeyString, logger);
    }

    /// <summary>
    /// Calling AutogenerateFileNameIfNullOrEmpty again lets callers pass an empty name directly. In
    /// the PFX branch the file is written first and then dumped using the same password.
    /// </summary>
    private void ExportCertificateWithPassword(string outputFileName, string password,
                                               X509Certificate2 certificate,
                                               bool exportInCerFormat = false, ILogger? logger = null)
    {
        outputFileName = AutogenerateFileNameIfNullOrEmpty(certificate, logger, outputFileName);

        if (exportInCerFormat)
        {
            string plainBase64 = _httpsCommandsHelpers.ExportCertToBase64CerFormat(certificate, password);
            _httpsCommandsHelpers.WriteToConsoleOrFile(outputFileName, plainBase64, logger);
        }
        else
        {
            ExportAsPfxAndWriteToFile(outputFileName, password, certificate, logger);
            _httpsCommandsHelpers.DumpCertificateWithPassword(outputFileName, password, logger);
        }
    }

    /// <summary>
    /// Export packs the certificate and, when present and exportable, its private key into a
    /// PKCS#12 blob protected by the password.
    /// </summary>
    private void ExportAsPfxAndWriteToFile(string fileName, string password, X509Certificate2 certificate,
                                           ILogger? logger = null)
    {
        var rawData = certificate.Export(X509ContentType.Pfx, password);
        _httpsCommandsHelpers.WriteToFileAsPfx(fileName, rawData, logger);
    }
}
