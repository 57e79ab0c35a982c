using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Provides functionality to retrieve a dynamically updated X509 certificate.
    /// </summary>
    public interface IDynamicCertificateLoader
    {
        /// <summary>
        /// Returns the certificate currently in use; callers should fetch it on each use rather
        /// than keep it, since a setter can replace it.
        /// </summary>
        X509Certificate2 GetDynamicListCertificate();
    }
}
