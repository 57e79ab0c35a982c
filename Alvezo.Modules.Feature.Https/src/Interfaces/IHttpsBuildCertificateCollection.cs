/*
 * An add-only collection contract for CertificateDescription entries.
 */
using Alvezo.Modules.Feature.Https.ValueObjects;

namespace Alvezo.Modules.Feature.Https.Interfaces;

public interface IHttpsBuildCertificateCollection
{
    void Add(CertificateDescription cert);
}
