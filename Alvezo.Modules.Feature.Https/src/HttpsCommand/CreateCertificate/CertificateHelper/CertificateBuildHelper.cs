/*
 * Resolves a certificate's lifetime and copies configured DNS names and IP addresses into a SAN
 * builder through static methods. Instances compare only by the password they hold.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;

public class CertificateBuildHelper(string? password)
{
    private readonly string? _password = password;

    /// <summary>
    /// Any negative value selects the maximum, so -1 becomes MaxExpirationInDaysFromCurrentTime,
    /// while 0 and 30 pass through unchanged.
    /// </summary>
    public static int GetExpirationDays(SslCertificateCreateConfig config)
    {
        return config.ExpirationInDaysFromCurrentTime < 0 ? SslCertificateCreateConfig.MaxExpirationInDaysFromCurrentTime : config.ExpirationInDaysFromCurrentTime;
    }

    public static void AddDnsNames(SslCertificateCreateConfig config, SubjectAlternativeNameBuilder sanBuilder)
    {
        foreach (var dnsName in config.DnsNames)
        {
           sanBuilder.AddDnsName(dnsName);
        }
    }

    public static void AddIpAddresses(SslCertificateCreateConfig config, SubjectAlternativeNameBuilder sanBuilder)
    {
        foreach (var ipAddress in config.IpAddresses)
        {
           // IPAddress.Parse throws FormatException on text that is not an address, and the
           // exception leaves this loop uncaught.
           sanBuilder.AddIpAddress(IPAddress.Parse(ipAddress));
        }
    }

    public override bool Equals(object? obj)
    {
        return obj is CertificateBuildHelper helper &&
               _password == helper._password;
    }

    public override int GetHashCode()
    {
        return _password?.GetHashCode() ?? 0;
    }
}
