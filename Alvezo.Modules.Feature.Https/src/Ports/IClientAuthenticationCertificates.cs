/*
 * Adds an untyped add and a ClientCertificates read to the typed list; AuthenticationCertificates
 * backs both with its Authentication list.
 */
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Alvezo.Modules.Feature.Https.Configs;

namespace Alvezo.Modules.Feature.Https.Ports;

public interface IClientAuthenticationCertificates : IHttpClientToServerAuthenticationCertificates, ICertificateList
{
    void AddCertificate(X509Certificate2 cert);
    IEnumerable<X509Certificate2> ClientCertificates { get; }
}
