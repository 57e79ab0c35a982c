/*
 * Collects the settings read from HTTPS certificate command-line arguments in one mutable struct.
 * The parameterless constructor sets every member again, matching the property initializers, so a
 * value made with new starts from the same defaults. default(HttpsCommandLineParams) skips that
 * constructor, which leaves the strings and lists null. The getters are readonly, so reading a
 * property from a readonly instance makes no defensive copy. OutputFileName is the only property
 * with logic: on assignment it replaces the {hostname} placeholder with the machine name.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;
using Alvezo.Modules.Feature.Https.HttpsCommand.Helper;
namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public struct HttpsCommandLineParams
{
    public HttpsCommandLineParams()
    {
        AutoConfig = string.Empty;
        CertificateInputFileName = string.Empty;
        PasswordOutFileNameCreateChild = string.Empty;
        PasswordInputFileName = string.Empty;
        DumpCertificate = string.Empty;
        // Assigned through the field rather than the OutputFileName setter, which skips the
        // placeholder check for the empty default.
        _outputFileName = string.Empty;
        OnlyCertTextOutput = false;
        CertificateName = string.Empty;
        StoreLocation = StoreLocation.LocalMachine;
        StoreName = StoreName.My;
        CheckAuthCertificateInStore = false;
        CheckSslCertificateInStore = false;
        Help = false;
        NoDefaultSettings = false;
        WriteCertExportable = false;
        ExportFlag = ExportFlag.None;
        CreateChildFrom = string.Empty;
        CreateChildFromCurrentRoot = false;
        WriteCert = WriteMode.Invalid;
        DnsList = new List<string>();
        IpAddressList = new List<string>();
        // A wildcard path covering every .pfx file in the default root/child directory, not a
        // plain directory name.
        ClientCertPath = HttpsCommands.DefaultRootChildDir + "/*.pfx";
        CommandInstallClientCert = false;
        CommandAutoClientCertInstall = false;
        SearchMode = SearchMode.SearchByThumbprint;
        ExpiresInDays = -1;
        ExportCerFormat = false;
        CertificateUsage = CertificateHelper.CertificateUsageTypes.Ssl;
    }

    public bool Help { readonly get; set; } = false;
    public bool NoDefaultSettings { readonly get; set; } = false;
    public bool OnlyCertTextOutput { readonly get; set; } = false;
    public string CertificateName { readonly get; set; } = string.Empty;
    /// <summary>
    /// These lists have no inline initializer, so only the constructor creates them and default
    /// leaves them null.
    /// </summary>
    public List<string> DnsList { readonly get; set; }
    public List<string> IpAddressList { readonly get; set; }

    /// <summary>
    /// Backing field for OutputFileName that holds the name after placeholder expansion.
    /// </summary>
    string _outputFileName;
    public string OutputFileName
    {
        readonly get
        {
            return _outputFileName;
        }
        set
        {
            // The value must not be null, because Contains is called on it directly.
            var filename = value;
            // Expansion happens once, on assignment: on a machine named SRV1, setting
            // 'cert-{hostname}.pfx' stores 'cert-SRV1.pfx', and later reads never see the
            // placeholder.
            if (filename.Contains("{hostname}"))
            {
                filename = filename.Replace("{hostname}", Environment.MachineName);
            }
            _outputFileName = filename;
        }
    }

    public string DumpCertificate { readonly get; set; } = string.Empty;
    public string PasswordInputFileName { readonly get; set; } = string.Empty;
    public string CertificateInputFileName { readonly get; set; } = string.Empty;
    public string PasswordOutFileNameCreateChild { readonly get; set; } = string.Empty;
    public StoreLocation StoreLocation { readonly get; set; } = StoreLocation.LocalMachine;
    public StoreName StoreName { readonly get; set; } = StoreName.My;
    public string AutoConfig { readonly get; set; } = string.Empty;
    public ExportFlag ExportFlag { readonly get; set; } = ExportFlag.None;
    public string CreateChildFrom { readonly get; set; } = string.Empty;
    public bool CreateChildFromCurrentRoot { readonly get; set; } = false;
    public bool CheckAuthCertificateInStore { readonly get; set; } = false;
    public bool CheckSslCertificateInStore { readonly get; set; } = false;
    public WriteMode WriteCert { readonly get; set; } = WriteMode.Invalid;
    public bool CommandAutoClientCertInstall { readonly get; set; } = false;
    public string ClientCertPath { readonly get; set; } = HttpsCommands.DefaultRootChildDir + "/*.pfx";
    public bool CommandInstallClientCert { readonly get; set; } = false;
    public bool WriteCertExportable { readonly get; set; } = false;
    public SearchMode SearchMode { readonly get; set; } = SearchMode.SearchByThumbprint;
    public int ExpiresInDays { readonly get; set; } = -1;
    public bool ExportCerFormat { readonly get; set; } = false;
    public CertificateHelper.CertificateUsageTypes CertificateUsage { readonly get; set; } = CertificateHelper.CertificateUsageTypes.Ssl;
}
