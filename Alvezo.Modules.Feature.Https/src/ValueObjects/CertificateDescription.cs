/*
 * Describes one certificate: its source and type, the X509 certificate itself and a URL string.
 */
using Alvezo.Modules.Feature.Https.Enumerations;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.ValueObjects;

public record struct CertificateDescription(CertificateSource CertSource, CertificateType CertType, X509Certificate2 Certificate, string url);
