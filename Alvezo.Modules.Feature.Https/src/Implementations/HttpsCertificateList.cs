using Alvezo.Modules.Feature.Https.Interfaces;
using Alvezo.Modules.Feature.Https.ValueObjects;

namespace Alvezo.Modules.Feature.Https.Implementations;

/// <summary>
/// The certificates collected while FeatureHttps loads them (server SSL certificates with their URL).
/// </summary>
public class HttpsCertificateList : IHttpsCertificates, IHttpsBuildCertificateCollection
{
    private readonly List<CertificateDescription> _certificates = new();

    public IEnumerable<CertificateDescription> Certificates
    {
        get { lock (_certificates) return _certificates.ToList(); }
    }

    public void Add(CertificateDescription cert)
    {
        lock (_certificates) _certificates.Add(cert);
    }
}
