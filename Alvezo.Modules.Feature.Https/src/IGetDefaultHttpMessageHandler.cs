/*
 * Supplies a new HttpMessageHandler on each call, plus a server-certificate validation callback
 * that returns true to accept a connection.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https;

public interface IGetDefaultHttpMessageHandler
{
    HttpMessageHandler GetNewDefaultHandler();

    System.Func<HttpRequestMessage, X509Certificate2, X509Chain, System.Net.Security.SslPolicyErrors, bool> GetDefaultServerCertificateCustomValidationCallback();
}
