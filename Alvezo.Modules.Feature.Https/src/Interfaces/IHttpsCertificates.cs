/*
 * Extends the add-only collection with read access to all added descriptions.
 */
using Alvezo.Modules.Feature.Https.ValueObjects;
using System.Collections.Generic;

namespace Alvezo.Modules.Feature.Https.Interfaces;

public interface IHttpsCertificates : IHttpsBuildCertificateCollection
{
    IEnumerable<CertificateDescription> Certificates { get; }
}
