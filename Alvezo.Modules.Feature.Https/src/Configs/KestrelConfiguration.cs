using System.Net;
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.Enumerations;
using Alvezo.Modules.Feature.Https.Helper;
using Alvezo.Modules.Feature.Https.Ports;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https.Configs;

/// <summary>
/// Kestrel endpoints from the configuration: every URL in "HttpsSslServer:Url" (';'-separated) is
/// listened on, https ones with the loaded SSL certificate.
/// </summary>
public static class KestrelConfiguration
{
    public record HttpsListenParams(KestrelServerOptions KestrelServerOptions, IPAddress Address, int Port, X509Certificate2? Certificate);

    /// <summary>
    /// With certificate authentication on, every https endpoint asks for (or, when required, demands)
    /// a client certificate that IValidateAuthenticationCertificate accepts.
    /// With dontUseConfiguredCertificates Kestrel keeps its own endpoints and development certificate.
    /// Without a certificate given, the first SSL certificate FeatureHttps loaded is served.
    /// </summary>
    public static void ConfigureKestrelOptions(this KestrelServerOptions options, X509Certificate2? certificate, bool dontUseConfiguredCertificates)
    {
        var services = options.ApplicationServices;
        var flags = services.GetRequiredService<IHttpsAuthenticationFlags>();
        if (flags.CertificateAuthenticationEnabled)
        {
            var validator = services.GetRequiredService<IValidateAuthenticationCertificate>();
            options.ConfigureHttpsDefaults(o =>
            {
                o.ClientCertificateMode = flags.CertificateAuthenticationRequired ? ClientCertificateMode.RequireCertificate : ClientCertificateMode.AllowCertificate;
                o.ClientCertificateValidation = (clientCertificate, chain, errors) => validator.IsValidForLogin(clientCertificate);
            });
        }

        if (dontUseConfiguredCertificates) return;

        var sslConfig = services.GetRequiredService<IOptions<HttpsStoreCertConfigBase>>().Value;
        if (string.IsNullOrWhiteSpace(sslConfig.Url)) return;

        certificate ??= services.GetRequiredService<ICertificateList>().GetCertificates(CertType.Ssl).FirstOrDefault()?.Certificate;
        var keepAlive = services.GetRequiredService<IOptions<KeepAliveServerConfig>>().Value;
        var listener = ActivatorUtilities.CreateInstance<DynamicCertificateListener>(services, keepAlive);

        foreach (var url in sslConfig.Url.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var address = BindingAddress.Parse(StringReplacer.ReplaceKnownStrings(url));
            var p = new HttpsListenParams(options, GetIpAddress(address.Host), address.Port, certificate);
            if (string.Equals(address.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                listener.StartListeningHttps(p);
            else
                listener.StartListeningWithoutHttps(p);
        }
    }

    private static IPAddress GetIpAddress(string host)
    {
        if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return IPAddress.Loopback;
        return IPAddress.TryParse(host.Trim('[', ']'), out var ip) ? ip : IPAddress.Any;
    }
}
