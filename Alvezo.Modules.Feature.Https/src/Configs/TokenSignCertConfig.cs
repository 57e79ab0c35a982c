/*
 * Holds the token-signing certificate settings with the same shape as the HTTPS store certificate
 * settings, plus a shared empty instance and its own configuration key.
 */
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Configs;

public class TokenSignCertConfig : HttpsStoreCertConfig
{
    public TokenSignCertConfig()
    { }

    /// <summary>
    /// Created once, so every use of Empty refers to the same object.
    /// </summary>
    public static readonly TokenSignCertConfig Empty = new();

    // Отдельный ключ в appsettings.json для TokenSignCert
    public static readonly string DefaultRootKey = "TokenSignCertificate";
}
