using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Allows setting of an X509 certificate used for dynamic listening scenarios.
    /// </summary>
    public interface IDynamicCertificateSetter
    {
        /// <summary>
        /// Sets a new X509 certificate to be used for dynamic listening.
        /// </summary>
        /// <param name="newListenCertificate">The X509 certificate to set as the new listening certificate.</param>
        void SetDynamicListenCertificate(X509Certificate2 newListenCertificate);
    }
}
