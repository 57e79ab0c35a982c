/*
 * Typed certificate storage keyed by CertType; AuthenticationCertificates throws
 * ArgumentOutOfRangeException for unknown values.
 */
using Alvezo.Modules.Feature.Https.Configs;
using System.Collections.Generic;

namespace Alvezo.Modules.Feature.Https.Ports;

public interface ICertificateList
{
    void AddCertificate(Enumerations.CertType certificateType, CertAndConfig certAndConfig);
    
    IEnumerable<CertAndConfig> GetCertificates(Enumerations.CertType certificateType);
}
