/*
 * Three kinds: Ssl, Authentication, or Both; the default value is Ssl.
 */
namespace Alvezo.Modules.Feature.Https.Enumerations;

public enum CertificateType
{
    Ssl,
    Authentication,
    Both
}
