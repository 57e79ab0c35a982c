/*
 * Wraps SubjectAlternativeNameBuilder additions so that a rejected DNS name or IP address is
 * logged and reported as false instead of throwing, letting callers go on with the remaining
 * entries.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;

public class SanBuilderHelper
{
    /// <summary>
    /// Returns true when the name is added. With a null logger, a failure shows only as the false
    /// result.
    /// </summary>
    public static bool AddDnsName(SubjectAlternativeNameBuilder sanBuilder,string dnsName, ILogger? logger=null)
    {
        try
        {
            sanBuilder.AddDnsName(dnsName);
            return true; 
        }catch( Exception ex ){
            logger?.LogError("Adding dns name {dnsName} failed - invalid IDN name: Exception = {exception}", dnsName, ex.Message);
            return false;
        }
    }
    public static bool AddIpAddress(SubjectAlternativeNameBuilder sanBuilder,IPAddress ipAddress, ILogger? logger=null)
    {
        try
        {
            sanBuilder.AddIpAddress(ipAddress);
            return true; 
        }catch( Exception ex ){
            logger?.LogError("Adding ipaddress {ip} failed - invalid IDN name: Exception = {exception}", ipAddress, ex.Message);
            return false;
        }
    }
}
