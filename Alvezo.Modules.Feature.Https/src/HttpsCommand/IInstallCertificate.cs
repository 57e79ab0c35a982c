/*
 * Installs from a certificate file and a password file; the logger argument is optional.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public interface IInstallCertificate
{
    public bool InstallCertificate(IFileSystem fileSystem, string certFilePath, string passwordFilePath, ILogger? logger = null);
}
