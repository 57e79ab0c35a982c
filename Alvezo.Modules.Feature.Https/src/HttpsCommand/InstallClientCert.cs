/*
 * Installs one client certificate or every certificate matching a file pattern, and returns how
 * many were installed. Each certificate needs a password file whose path comes from
 * HttpsCommands.PasswordFileName; a certificate without one is logged and skipped. File access and
 * installation go through IFileSystem and IInstallCertificate, which default to FileSystem and
 * InstallCertificateHelper when no replacements are passed.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https.HttpsCommand;

public class InstallClientCert
{
    private readonly string _clientCertPath;
    private readonly ILogger _logger;
    private readonly IInstallCertificate _certificateInstaller;
    private readonly IFileSystem _fileSystem;

    public InstallClientCert(string clientCertPath, ILogger logger,  IFileSystem? fileSystem = null,
        IInstallCertificate? certificateInstaller = null)
    {
        _clientCertPath = clientCertPath;
        Console.WriteLine("##### " + clientCertPath);
        _logger = logger;
        _certificateInstaller = certificateInstaller ?? new InstallCertificateHelper();
        _fileSystem = fileSystem ?? new FileSystem();
    }

    public int Install()
    {
       
        var dir = Path.GetDirectoryName(_clientCertPath);
        var pattern = Path.GetFileName(_clientCertPath);
        _logger?.LogInformation("Searching for client certificates in: {clientCertPath} - dir: {dir} pattern: {pattern} ", _clientCertPath, dir, pattern);
        // Only '*' switches to pattern mode. A path with '?' but no '*' is installed as a single
        // literal file, giving 1 or 0.
        if (!pattern.Contains('*'))
        {
            
            if( InstallCertificate(_clientCertPath) ) return 1;
            return 0;
        }
       
        // A bare pattern such as *.pfx is searched for in the current directory.
        if (string.IsNullOrEmpty(dir)) dir = ".\\";
        var filesFound = _fileSystem.EnumerateFiles(dir, pattern);
        var installedCount = 0;
        foreach (var file in filesFound)
        {
            if(InstallCertificate(file))
                installedCount++;
        }
        return installedCount;
    }

    private bool InstallCertificate(string certFilePath)
    {
        var passwordFilePath = HttpsCommands.PasswordFileName(certFilePath);
        if (!_fileSystem.Exists(passwordFilePath))
        {
            _logger?.LogError("Password file {passwordFilePath} not found", passwordFilePath);
            return false;
        }

        return InstallCertificate(certFilePath, passwordFilePath);
    }

    private bool InstallCertificate(string certFilePath, string passwordFilePath)
    {
        return _certificateInstaller.InstallCertificate(_fileSystem, certFilePath, passwordFilePath, _logger);
    }
}
