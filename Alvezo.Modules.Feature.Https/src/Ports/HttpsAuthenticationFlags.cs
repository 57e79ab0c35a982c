/*
 * Contracts for reading, and for setting, whether certificate authentication is enabled and
 * whether it is required.
 */
namespace Alvezo.Modules.Feature.Https.Ports;

public interface IHttpsAuthenticationFlags
{
    bool CertificateAuthenticationEnabled { get; }
    bool CertificateAuthenticationRequired { get; }
}

/// <summary>
/// Extends the read contract, so any writer also exposes both current values.
/// </summary>
public interface IHttpsAuthenticationFlagsWrite : IHttpsAuthenticationFlags
{
    void SetCertificationAuthenticationEnabled(bool enabled);
    void SetCertificationAuthenticationRequired(bool required);
}
