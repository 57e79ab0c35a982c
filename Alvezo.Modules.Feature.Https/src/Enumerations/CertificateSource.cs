/*
 * Has a single member, Store, which is also the default.
 */
namespace Alvezo.Modules.Feature.Https.Enumerations;

public enum CertificateSource
{
    Store,
}
