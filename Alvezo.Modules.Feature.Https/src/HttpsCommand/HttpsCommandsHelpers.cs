/*
 * Command-line certificate tooling: it reads or generates certificate passwords, prints
 * certificate details, normalizes output names and writes PEM or PFX output to a file or a logger.
 * It also builds appsettings-style JSON snippets that point SSL or certificate authentication at a
 * store certificate by subject and thumbprint. File access goes through the injected IFileSystem,
 * so tests can swap it. Most entry points chain together: DumpCertificate →
 * GetCertificateDescription → ReadPassword, then load the file, then format the description. The
 * same holds for AutoConfig → AutoConfigureAppsettings*.
 */
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

/// <summary>
/// Contains helpers for commands
/// </summary>
internal class HttpsCommandsHelpers
{
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Used by ReadPassword whenever the password source gives an empty or whitespace password.
    /// </summary>
    private readonly string _defaultPassword = "alvezo-certificate-default-password";


    public HttpsCommandsHelpers(IFileSystem? fileSystem = null)
    {
        // Falls back to the real file system when no abstraction is injected.
        _fileSystem = fileSystem ?? new FileSystem();
    }

    /// <summary>
    /// Produces a JSON snippet for the certificate authentication section. It allows chained and
    /// self-signed certificates, skips revocation checks and identifies the certificate in the
    /// given store by subject and thumbprint.
    /// </summary>
    public string AutoConfigureAppsettingsForCertificateAuthentication(X509Certificate2 certificate, StoreLocation location, StoreName storeName)
    {
        var autoCertAuth = new HttpsCertificateAuthenticationConfig
        {
            X509RevocationFlag = X509RevocationFlag.EntireChain,
            X509RevocationMode = X509RevocationMode.NoCheck,
            AllowedCertificateTypes = CertificateTypes.Chained | CertificateTypes.SelfSigned,                     
            ValidateCertificateUse = true,
            ValidateValidityPeriod = true,
            Certificate = new HttpsAuthCertConfig()
                    {
                        Location = location,
                        Store = storeName,
                        Subject = certificate.Subject,
                        Thumbprint = certificate.Thumbprint
                    }
        };

        var options = new JsonSerializerOptions() { WriteIndented = true, UnknownTypeHandling = JsonUnknownTypeHandling.JsonElement };
        var serialized = JsonSerializer.Serialize(autoCertAuth);
        // Wraps the serialized config under the section root key, giving {"<root>": {...}}, and
        // parses it back into an untyped JSON value so it can be re-serialized with indentation.
        var outputWrapped = JsonSerializer.Deserialize<dynamic>(
            "{\"" + HttpsCertificateAuthenticationConfig.DefaultRootKey + "\": " + serialized + "}"
        );

        var output = JsonSerializer.Serialize(
            outputWrapped
            , options);
        return output;
    }


    /// <summary>
    /// Creates a new certificate from the command-line parameters and its password source, then
    /// returns its SSL snippet for CurrentUser/My with an empty URL.
    /// </summary>
    public string AutoConfigureAppsettingsForSsl(HttpsCommandLineParams p)
    {
        var config = CommandLineHelper.GetCertificateProperties(p);
        var dnsAndIp = CommandLineHelper.GetDefaultSettings(p);
        var willGenerateTextOutput = p.OnlyCertTextOutput;
        var logger = OutputLogger.GetLogger("", false);
        var password = this.ReadPassword(p.PasswordInputFileName, "new certificate password", false, logger);
        var cert = CertificateBuilder.Create(config, password, dnsAndIp, null, logger);
        var output = AutoConfigureAppsettingsForSsl(cert, "", StoreLocation.CurrentUser, StoreName.My);
        return output;
    }

    /// <summary>
    /// Same wrapping approach as the authentication variant, but under the SSL section root key and
    /// including the endpoint URL.
    /// </summary>
    public string AutoConfigureAppsettingsForSsl(X509Certificate2 certificate
        , string url, StoreLocation location, StoreName storeName)
    {
        var ssl = new HttpsStoreCertConfigBase()
        {
            Url = url,
            Certificate = new HttpsStoreCertConfig()
            {
                Location = location,
                Store = storeName,
                Subject = certificate.Subject,
                Thumbprint = certificate.Thumbprint
            }
        };

        var options = new JsonSerializerOptions() { WriteIndented = true, UnknownTypeHandling = JsonUnknownTypeHandling.JsonElement };
        var serialized = JsonSerializer.Serialize(ssl);
        var outputWrapped = JsonSerializer.Deserialize<dynamic>(
            "{\"" + HttpsStoreCertConfigBase.DefaultRootKey + "\": " + serialized + "}"
        );

        var output = JsonSerializer.Serialize(
            outputWrapped
            , options);
        return output;
    }

    /// <summary>
    /// Emits PEM text: the DER bytes in Base64, wrapped by InsertLineBreaks every 76 characters,
    /// between the BEGIN/END CERTIFICATE markers.
    /// </summary>
    public string ExportCertToBase64CerFormat(X509Certificate2 certificate, string password)
    {
        var builder = new StringBuilder();
        builder.AppendLine("-----BEGIN CERTIFICATE-----");
        builder.AppendLine(Convert.ToBase64String(certificate.Export(X509ContentType.Cert, password), Base64FormattingOptions.InsertLineBreaks));
        builder.AppendLine("-----END CERTIFICATE-----");
        return builder.ToString();
    }

    public void AutoConfig(HttpsCommandLineParams commandLineParams, X509Certificate2 certificate)
    {
        // AutoConfig doubles as a switch and as the URL value. When it is empty or whitespace,
        // nothing is printed.
        if (!string.IsNullOrWhiteSpace(commandLineParams.AutoConfig))
        {
            // Usage types not listed here print nothing. Ssl and ClientAuthAndSsl share the SSL
            // snippet.
            switch (commandLineParams.CertificateUsage)
            {
                case CertificateHelper.CertificateUsageTypes.Ssl:
                case CertificateHelper.CertificateUsageTypes.ClientAuthAndSsl:
                {
                    var storeLocation = StoreLocation.LocalMachine;
                    var url = commandLineParams.AutoConfig;
                    var autoConfigSsl = AutoConfigureAppsettingsForSsl(certificate, url, storeLocation, StoreName.My);
                    Console.WriteLine(autoConfigSsl);
                    break;
                }
                case CertificateHelper.CertificateUsageTypes.RootSigningCertificate:
                {
                    var storeLocation = StoreLocation.LocalMachine;
                    var url = commandLineParams.AutoConfig;
                    var autoConfigCertAuth = AutoConfigureAppsettingsForCertificateAuthentication(certificate, storeLocation, StoreName.My);
                    Console.WriteLine(autoConfigCertAuth);
                    break;
                }
            }
        }
    }

        
    /// <summary>
    /// Maps the bool result of the file-based overload onto the command result enum.
    /// </summary>
    public HttpsCommandsResult DumpCertificate(HttpsCommandLineParams p,  bool suppressWarning = false, ILogger? logger = null)
    {
        var ok = this.DumpCertificate(p.DumpCertificate, p.PasswordInputFileName, suppressWarning, logger);
        return ok ? HttpsCommandsResult.Successful : HttpsCommandsResult.ErrorOccurred;
    }

    /// <summary>
    /// Reads the password, loads and describes the certificate and prints it. Load or read failures
    /// surface as exceptions rather than a false return.
    /// </summary>
    public bool DumpCertificate(string certificateFileName, string passwordInputFileName, bool suppressWarning = false, ILogger? logger = null)
    {
        var certDescription = this.GetCertificateDescription(certificateFileName, passwordInputFileName, suppressWarning, logger);
        Console.WriteLine("\r\n" + certDescription);
        return true;
    }

    /// <summary>
    /// Unlike DumpCertificate, this writes to the logger instead of the console and skips password
    /// resolution. Nothing is written when logger is null.
    /// </summary>
    public bool DumpCertificateWithPassword(string certificateFileName, string password, ILogger? logger = null)
    {
        var certDescription = this.GetCertificateDescriptionWithPassword(certificateFileName,  password);
        logger?.LogInformation("\r\n{output}", certDescription);
        return true;
    }

    /// <summary>
    /// Resolves the password first, through console, auto, file or default, then loads the
    /// certificate file with it.
    /// </summary>
    public string GetCertificateDescription( string certificateFileName, string passwordInputFileName, bool suppressWarning = false, ILogger? logger = null)
    {
        var password = this.ReadPassword(passwordInputFileName, "dump cert: " + certificateFileName, suppressWarning, logger);
        return this.GetCertificateDescriptionWithPassword(certificateFileName, password);
    }

    public string GetCertificateDescriptionWithPassword( string certificateFileName, string password)
    {
        var cert = new X509Certificate2(certificateFileName, password);
        return this.GetCertificateDescription(cert, certificateFileName);
    }

    /// <summary>
    /// Lists one line per property, then every extension's friendly OID name and its single-line
    /// formatted content, each indented on its own line.
    /// </summary>
    public string GetCertificateDescription(X509Certificate2 cert, string certificateName)
    {
        var output = new StringBuilder();
        output.AppendLine($"Content of certificate: {certificateName}");
        output.AppendLine($" Subject     : {cert.Subject}");
        output.AppendLine($" Thumbprint  : {cert.Thumbprint}");
        output.AppendLine($" Expires     : {cert.GetExpirationDateString()}");
        output.AppendLine($" NotBefore   : {cert.NotBefore}");
        output.AppendLine($" Issuer      : {cert.Issuer}");
        output.AppendLine($" Oids        : {string.Join(", ", cert.Extensions.Select(s => s?.Oid?.FriendlyName))})");
        output.AppendLine($" Oid content : {"\r\n  "}{string.Join("\r\n  ", cert.Extensions.Select(s => s!.Format(false)))}");

        return output.ToString();
    }

    /// <summary>
    /// Builds configuration from the default JSON files plus environment variables, then binds the
    /// certificate authentication section through the options system. A missing section yields a
    /// default-constructed config object.
    /// </summary>
    public HttpsCertificateAuthenticationConfig GetConfigFromAppsettings(ILogger logger)
    {
        var commands = new HttpsCommandsConfiguration();
        var config = commands.InitConfiguration(logger);
        var services = new ServiceCollection();
        services.Configure<HttpsCertificateAuthenticationConfig>(config.GetSection(HttpsCertificateAuthenticationConfig.DefaultRootKey));

        var serviceProvider = services.BuildServiceProvider();
        var options = serviceProvider.GetRequiredService<IOptions<HttpsCertificateAuthenticationConfig>>();
        return options.Value;
    }

    /// <summary>
    /// get format yyyy-mm-dd-hh-min-sec as string
    /// </summary>
    /// <returns></returns>
    public string GetDateTimeForFileName()
    {
        // Components are not zero-padded, so minute 7 appears as "7" rather than "07".
        var date = DateTime.Now.ToLocalTime();
        return $"{date.Year}-{date.Month}-{date.Day}-{date.Hour}-{date.Minute}-{date.Second}";
    }

    /// <summary>
    /// normalize parameter for file operations and defaults - various code places or public impl and testcases
    /// filenames defaults and certificate names defaults cleanup
    /// </summary>
    /// <param name="p"></param>
    /// <param name="root"></param>
    /// <param name="childConfig"></param>
    public void NormalizeParameters(X509Certificate2 root, HttpsCommandLineParams p, CertificateHelper.CertConfig childConfig)
    {
        // Order matters: the certificate name is filled first so the default output name below can
        // be derived from it. Both are only set when blank, so explicit values survive. Example: a
        // root with FriendlyName "ca" yields "derived-from-ca-" plus a timestamp, and the output
        // becomes "child-derived-from-ca-…".
        if (string.IsNullOrWhiteSpace(p.CertificateName))
        {
            var name = "derived-from-" + root.FriendlyName + "-";
            name += this.GetDateTimeForFileName();
            // Keeps the child certificate config in step with the parameters. This happens only on
            // this defaulted path.
            childConfig.CertInfo.CertificateName = name;
            p.CertificateName = name;
        }

        if (string.IsNullOrWhiteSpace(p.OutputFileName))
        {
            p.OutputFileName = "child-" + p.CertificateName;
        }
    }

    public void OutputCommandLineParameters()
    {
        Console.WriteLine("Known https ssl commands:");
        // Prints the constant values of KnownHttpsCommands discovered by reflection.
        foreach (var field in GetKnownHttpsCommands())
        {
            Console.WriteLine(" " + field);
        }
    }


    /// <summary>
    /// Prints a success or failure banner and passes the result through unchanged, so callers can
    /// return it directly.
    /// </summary>
    public HttpsCommandsResult OutputCreateChildFromRootResult(HttpsCommandLineParams p, HttpsCommandsResult result)
    {
        if (result == HttpsCommandsResult.ErrorOccurred)
        {
            Console.Error.WriteLine("\r\nERROR: Failed to generate root child\r\n");
        }
        else
        {
            Console.WriteLine("\r\nChild certificate generated you may now install " + p.OutputFileName + " to your client computer\r\n");
        }
        return result;
    }

    public void OutputHelpfulHints(string fileName, CertificateHelper.CertificateUsageTypes certificateUsage, ILogger? logger = null)
    {
        logger?.LogInformation("\r\nCreated certificate and written to file: {fileName}:\r\n", fileName);
        // Usage types without a case get only the generic "created" line above.
        switch (certificateUsage)
        {
            case CertificateHelper.CertificateUsageTypes.RootSigningCertificate:
                logger?.LogInformation("Add file {fileName} to specified storage and configure in appsettings.json to be used as certificate authentication root\r\n", fileName);
                break;
            case CertificateHelper.CertificateUsageTypes.ClientAuthAndSsl:
                logger?.LogInformation("Add file {fileName} to specified storage and configure in appsettings.json to be used as ssl certificate", fileName);
                logger?.LogInformation("!!! You may also used this file as authentication from a client - !!! BUT IT'S NOT RECOMMENDED - GENERATE 2 DIFFERENT CERTIFICATES FOR SSL AND GENERATE ROOT AND CHILDS FOR AUTHENTICATION \r\n");
                break;
            case CertificateHelper.CertificateUsageTypes.Ssl:
                logger?.LogInformation("Add file {fileName} to specified storage and configure in appsettings.json to be used as ssl certificate\r\n", fileName);
                break;
        }


    }

    /// <summary>
    /// read a masked input from console
    /// </summary>
    /// <param name="mask"></param>
    /// <returns></returns>
    public string ReadLineMasked(char mask = '*')
    {
        var stringBuilder = new StringBuilder();

        ConsoleKeyInfo keyInfo;
        // Reads keys without echoing them until Enter. Printable characters are stored and shown
        // as the mask; other control keys are ignored.
        while ((keyInfo = Console.ReadKey(true)).Key != ConsoleKey.Enter)
        {
            if (!char.IsControl(keyInfo.KeyChar))
            {
                stringBuilder.Append(keyInfo.KeyChar);
                Console.Write(mask);
            }
            else if (keyInfo.Key == ConsoleKey.Backspace && stringBuilder.Length > 0)
            {
                stringBuilder.Remove(stringBuilder.Length - 1, 1);

                // When the cursor sits at column 0, the last mask character is at the end of the
                // previous line. The code steps up there, blanks it and repositions there.
                if (Console.CursorLeft == 0)
                {
                    Console.SetCursorPosition(Console.BufferWidth - 1, Console.CursorTop - 1);
                    Console.Write(' ');
                    Console.SetCursorPosition(Console.BufferWidth - 1, Console.CursorTop - 1);
                }
                else
                    Console.Write("\b \b");
            }
        }
        Console.WriteLine();
        return stringBuilder.ToString();
    }

    /// <summary>
    /// reads from or generate password for certificates
    /// </summary>
    /// <param name="passwordFile"></param>
    /// <param name="passwordDescription"></param>
    /// <param name="suppressWarning"></param>
    /// <returns></returns>
    public string ReadPassword(string passwordFile, string passwordDescription, bool suppressWarning = false, ILogger? logger = null)
    {
        var password = string.Empty;

        // Keywords are matched case-insensitively and checked before the value is treated as a
        // path. "console" prompts repeatedly until a non-whitespace password is entered.
        if (passwordFile.ToLowerInvariant().Equals("console"))
        {
            for (;;)
            {
                logger?.LogInformation("Please enter password for: {passwordDescription}", passwordDescription);
                var pwd = this.ReadLineMasked();
                if (!string.IsNullOrWhiteSpace(pwd))
                {
                    return pwd;
                }

                logger?.LogError("Invalid password - please enter new one");
            }
        }

        // "auto" yields a fresh GUID plus the unpadded year, month and day. Such a password is
        // never persisted here, so the caller must capture it.
        if (passwordFile.ToLowerInvariant().Equals("auto"))
        {
            var today = DateTime.Now;
            password = $"autogenpwd-{Guid.NewGuid()}{today.Year}{today.Month}{today.Day}";
            return password;
        }            

        // Any other non-empty value is a file path whose trimmed contents become the password.
        if(passwordFile.Length > 0)
        {
            if (!suppressWarning)
            {
                logger?.LogInformation("Using external password for {passwordDescription}", passwordDescription);
            }
            password = _fileSystem.ReadAllText(passwordFile).Trim();
        }

        // An empty path, an empty file or a whitespace-only file all end up on the built-in
        // default. A warning is logged unless it is suppressed.
        if (string.IsNullOrWhiteSpace(password))
        {
            if (!suppressWarning)
            {
                logger?.LogWarning("\r\nWARNING: !!! Using default password for {passwordDescription} - this is not recommended please use external password for your certificate !!!\r\n", passwordDescription);
            }

            password = _defaultPassword;
        }

        return password;

    }


    /// <summary>
    /// writes text to console or file when output file name has some length
    /// </summary>
    /// <param name="commandLineParams"></param>
    /// <param name="text"></param>
    public void WriteToConsoleOrFile(HttpsCommandLineParams commandLineParams, string text, ILogger? logger = null)
    {
        var fileName = commandLineParams.OutputFileName;
        this.WriteToConsoleOrFile(fileName, text, logger);
    }

    /// <summary>
    /// writes text to console or file when output file name has some length
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="text"></param>
    public void WriteToConsoleOrFile(string fileName, string text, ILogger? logger = null)
    {
        // An empty name means no file is written and the text is logged instead. The log message
        // mentions cer format regardless of the content.
        var outName = fileName;
        if (outName.Length > 0)
        {
            _fileSystem.WriteAllText(outName, text);
            logger?.LogInformation("Written certificate in cer format to {outName}", outName);
        }
        else
        {
            logger?.LogInformation("\r\n");
            logger?.LogInformation("{text}",text);

        }
    }

    public void WriteToFileAsPfx(string outputFileName, byte[] exportPfx, ILogger? logger = null)
    {
        // Rejects blank names up front instead of letting the file system fail on them.
        if(string.IsNullOrWhiteSpace(outputFileName)) throw new ArgumentException("Wrong certificate filename");
        _fileSystem.WriteAllBytes(outputFileName, exportPfx);
        logger?.LogInformation("Written certificate in pfx format to {outputFileName}", outputFileName);
    }

    internal static IEnumerable<string> GetKnownHttpsCommands()
    {
        // Only public fields are enumerated. Fields whose raw constant value is null are skipped.
        foreach (var field in typeof(KnownHttpsCommands).GetFields())
        {
            var command = (string?)field.GetRawConstantValue();
            if (command != null)
            {
                yield return command;
            }
        }
    }
}
