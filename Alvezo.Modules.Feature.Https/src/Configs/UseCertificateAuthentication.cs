/*
 * Lists four certificate-authentication modes; the default value is ForceUsage.
 */
namespace Alvezo.Modules.Feature.Https.Configs;

public enum UseCertificateAuthentication
{
    ForceUsage,
    DontUse,
    NotInDev,
    UponRequest
}
