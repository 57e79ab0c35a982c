using Alvezo.Modules.Feature.Https.Configs;

namespace Alvezo.Modules.Feature.Https.Helper;

/// <summary>
/// Turns the HttpsDefault switches into on/off decisions for the current environment.
/// </summary>
public static class HttpsConfigHelpers
{
    public static (bool enabled, bool required) UseCertificateAuth(bool isDevelopment, UseCertificateAuthentication setting) => setting switch
    {
        UseCertificateAuthentication.ForceUsage => (true, true),
        UseCertificateAuthentication.NotInDev => (!isDevelopment, !isDevelopment),
        UseCertificateAuthentication.UponRequest => (true, false),
        _ => (false, false)
    };

    public static bool UseConfiguredCertificates(bool isDevelopment, UseCertificates setting) => setting switch
    {
        UseCertificates.ForceUsage => true,
        UseCertificates.NotInDev => !isDevelopment,
        _ => false
    };
}
