/*
 * Lists four certificate modes; the default value is ForceUsage.
 */
namespace Alvezo.Modules.Feature.Https.Configs;

public enum UseCertificates
{
    ForceUsage, DontUse, NotInDev, DisableHttpsUseHttp
}
