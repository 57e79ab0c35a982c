/*
 * Holds two certificate-authentication switches, both false until set. Readers get them through
 * IHttpsAuthenticationFlags and writers through IHttpsAuthenticationFlagsWrite, so one shared
 * instance gives each consumer only the access it needs; writes are plain field assignments with
 * no locking.
 */
using Alvezo.Modules.Feature.Https.Ports;

namespace Alvezo.Modules.Feature.Https.Adapters;

internal class HttpsAuthenticationFlags : IHttpsAuthenticationFlags, IHttpsAuthenticationFlagsWrite
{
    private bool _certificateAuthenticationEnabled = false;
    
    public bool CertificateAuthenticationEnabled
    {
        get => _certificateAuthenticationEnabled;
    }

    private bool _certificateAuthenticationRequired = false;
    
    public bool CertificateAuthenticationRequired
    {
        get => _certificateAuthenticationRequired;
    }

    public void SetCertificationAuthenticationEnabled(bool enabled)
    {
        _certificateAuthenticationEnabled = enabled;
    }

    public void SetCertificationAuthenticationRequired(bool required)
    {
        _certificateAuthenticationRequired = required;
    }
}
