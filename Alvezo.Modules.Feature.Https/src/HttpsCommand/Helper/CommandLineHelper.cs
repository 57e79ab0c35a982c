/*
 * Turns parsed HttpsCommandLineParams into certificate inputs. GetCertificateProperties maps the
 * usage to a CertificateTypes value and puts the DNS and IP lists into CertificateProperties. It
 * then builds the SslCertificateCreateConfig from the name, the no-defaults flag, the expiry and
 * those same lists. GetDefaultSettings separately turns the no-defaults flag into the
 * CertificateBuilderDefault value, which decides whether CertificateBuilder adds loopback and
 * machine-name SAN entries.
 */
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using static Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper.CertificateRequestBuilder;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

public class CommandLineHelper
{
    public static CertConfig GetCertificateProperties(HttpsCommandLineParams commandLineParams)
    {
        
        var certificateProperties = CertificatePropertiesFromCommandLineParams(commandLineParams);
        var sslCertificateCreateConfig = CreateCertificateConfig(commandLineParams.CertificateName, certificateProperties, 
                                                commandLineParams.NoDefaultSettings, commandLineParams.ExpiresInDays);
        return new CertConfig(certificateProperties, sslCertificateCreateConfig);
    }

    private static SslCertificateCreateConfig CreateCertificateConfig(string name, CertificateProperties props, 
        bool noDefaultSettings, int expiresInDays=-1)
    {
        // -1 means no expiry was given, so the config keeps the expiration its constructor set.
        // Any other value, including 0, overrides it.
        var certConfig = new SslCertificateCreateConfig(name, noDefaultSettings);
        if(expiresInDays!=-1)
            certConfig.ExpirationInDaysFromCurrentTime =expiresInDays;
        certConfig.DnsNames = props.DnsList;
        certConfig.IpAddresses = props.IpAddressList;
        return certConfig;
    }

    public static CertificateBuilderDefault GetDefaultSettings(HttpsCommandLineParams commandLineParams)
    {
        return commandLineParams.NoDefaultSettings?CertificateBuilderDefault.UseNoDefaultDnsAndIp:CertificateBuilderDefault.UseDefaultDnsAndIp;
    }
    private static CertificateTypes GetTypeFromCommandLineParams(HttpsCommandLineParams commandLineParams)
    {
        // Each usage maps to the matching type. Any other value throws NotImplementedException, so
        // a new usage needs a case here.
        return commandLineParams.CertificateUsage switch
        {
            CertificateUsageTypes.ClientAuth=> CertificateTypes.ClientAuth,
            CertificateUsageTypes.Ssl => CertificateTypes.Ssl,
            CertificateUsageTypes.ClientAuthAndSsl => CertificateTypes.ClientAuthAndSsl,
            CertificateUsageTypes.RootSigningCertificate => CertificateTypes.RootSigningCertificate,
            _ => throw new NotImplementedException()
        };       
    }
    public static CertificateProperties CertificatePropertiesFromCommandLineParams(HttpsCommandLineParams commandLineParams)
    
    {
        var type = GetTypeFromCommandLineParams(commandLineParams);
        return new CertificateProperties(type, commandLineParams.DnsList, commandLineParams.IpAddressList);
    }
}
