/*
 * Two modes, ForceUsage or DontUse; the default value is ForceUsage.
 */
namespace Alvezo.Modules.Feature.Https.Configs;

public enum UseHttpClientToServerAuthentication
{
    ForceUsage,
    DontUse
}
