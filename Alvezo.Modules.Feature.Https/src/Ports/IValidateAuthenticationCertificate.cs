/*
 * Contract deciding whether a given X509 certificate is acceptable for login.
 */
namespace Alvezo.Modules.Feature.Https.Ports;

using System.Security.Cryptography.X509Certificates;

public interface IValidateAuthenticationCertificate
{
    bool IsValidForLogin(X509Certificate2 certificate);
}
