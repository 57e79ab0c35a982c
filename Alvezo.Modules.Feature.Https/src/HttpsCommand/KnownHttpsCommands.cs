/*
 * Holds the HTTPS command and option names as lowercase string constants. Being const, they can be
 * used as switch case labels.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class KnownHttpsCommands
{
    public const string CommandDumpCertificate = "dumpcertificate";

    public const string CommandCreateCertificate = "createcertificate";

    /// <summary>
    /// The CommandStore prefix also covers values that do not contain store, such as checkauth and
    /// writecertificate.
    /// </summary>
    public const string CommandStoreCertificate = "storecertificate";
    public const string CommandStoreCheckAuth = "checkauth";
    public const string CommandStoreCheckSsl = "checkssl";
    public const string CommandStoreWriteCertificate = "writecertificate";
    public const string CommandCertificateFileInput = "infilename";
    public const string CommandStoreLocation = "storelocation";
    public const string CommandStoreName = "storename";
    public const string CommandSearchMode = "search";

    /// <summary>
    /// Every value is unique and uses only lowercase letters, so a lookup that lowercases its input
    /// can match them directly.
    /// </summary>
    public const string CommandWriteCertExportable = "writeexportable";
    /// <summary>
    /// passwordfilenamenewchild starts with passwordfilename, so names must be compared whole
    /// rather than by prefix.
    /// </summary>
    public const string CommandCertificatePasswordFileNewChild = "passwordfilenamenewchild";
    
    public const string CommandCreateDefaultConfig = "createdefaultcertificateconfig";
    /// <summary>
    /// autocert is a prefix of autocertexport, and autocheck of autocheckconnection and
    /// autocheckdetail.
    /// </summary>
    public const string CommandAutoCert = "autocert";
    public const string CommandAutoCheck = "autocheck";
    public const string CommandAutoCheckConnection = "autocheckconnection";
    public const string CommandAutoCheckDetailed = "autocheckdetail";
    public const string CommandClientCertPath = "clientcertpath";
    public const string CommandInstallClientCert = "installclientcert";
    public const string CommandAutoClientCertInstall = "autoclientcertinstall";
    public const string CommandAutoCertExport = "autocertexport";
    public const string CommandExportRoot = "exportroot";
    public const string CommandExportSsl = "exportssl";
    public const string CommandExportAll = "exportall";
    public const string CommandCreateSslCertificate = "createsslcertificate";
    public const string CommandCreateChildFromCurrentRoot = "createfromcurrentroot";
    public const string CommandExportCer = "cerexport";
    /// <summary>
    /// createfrom is a prefix of createfromcurrentroot, so a prefix match would confuse the two.
    /// </summary>
    public const string CommandCreateChildFrom = "createfrom";
    public const string CommandDisableConfiguredCertificates = "disableconfiguredsslcertificates";
    public const string CommandOnlyCertTextOutput = "onlycerttextoutput";
    public const string CommandDnsName = "dnsname";
    public const string CommandIpAddress = "ipaddress";
    public const string CommandNoDefaults = "nodefaults";
    public const string CommandExpiresInDays = "expiresindays";
    
    public const string CommandCertificateName = "certname";
    public const string CommandCertificateFileName = "outfilename";
    public const string CommandCertificatePasswordFile = "passwordfilename";
    
    public const string CommandCertificateUsage = "certificateusage";
  
    /// <summary>
    /// The help option is helphttps, not help.
    /// </summary>
    public const string CommandHelp = "helphttps";
    
    public const string CommandAutoConfig = "autoconfig";
}
