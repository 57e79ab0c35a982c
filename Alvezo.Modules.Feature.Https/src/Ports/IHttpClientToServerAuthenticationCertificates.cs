/*
 * Contract for an HTTP client's certificates: ones it presents to servers, and server SSL
 * certificates it treats as valid, each with an add method and an enumerable view.
 */
namespace Alvezo.Modules.Feature.Https.Ports;

using System.Security.Cryptography.X509Certificates;

public interface IHttpClientToServerAuthenticationCertificates
{
    void AddHttpClientCertificate(X509Certificate2 cert);
    IEnumerable<X509Certificate2> HttpClientCertificates { get; }

    void AddHttpClientValidServerSslCertificate(X509Certificate2 cert);
    IEnumerable<X509Certificate2> HttpClientValidServerSslCertificates { get; }
}
