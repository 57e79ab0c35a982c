using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    /// <summary>
    /// Provides methods for converting X509 certificates into PFX format and generating random passwords.
    /// </summary>
    public static class CertificateConverter
    {
        /// <summary>
        /// Converts a given X509 certificate into PFX format using a temporary file as an intermediary.
        /// Deletes the temporary file after conversion.
        /// </summary>
        /// <param name="certificate">The X509 certificate to convert.</param>
        /// <param name="password">The password to protect the resulting PFX file.</param>
        /// <returns>The X509 certificate in PFX format.</returns>
        public static X509Certificate2 ConvertCertificateToPfx(X509Certificate2 certificate, string password)
        {
            // Export a byte-encoded certificate and password to a PFX file in memory

            byte[] rawCert = certificate.Export(X509ContentType.Pfx, password);
            // MachineKeySet puts the private key in the machine key store instead of the user
            // profile. PersistKeySet keeps it after this object is disposed. Exportable lets the
            // key be exported again, so the result can pass through this converter a second time.
            X509KeyStorageFlags x509KeyStorageFlags = X509KeyStorageFlags.MachineKeySet
                                                    | X509KeyStorageFlags.Exportable
                                                    | X509KeyStorageFlags.PersistKeySet;

            // Some broker runners have trouble importing the PFX using an in-memory key set.
            string tempPath = Path.Combine(Path.GetTempPath(), "temp-alvezo-cert" + Guid.NewGuid().ToString());
            // The GUID suffix stops concurrent conversions from writing to the same temp file.
            try
            {
                System.IO.File.WriteAllBytes(tempPath, rawCert);
                // The file is read in full while the certificate is constructed, so deleting it
                // afterwards leaves the returned certificate usable.
                return new X509Certificate2(tempPath, password, x509KeyStorageFlags);
            }
            finally
            {
                // Runs on success and on failure, so the PFX bytes do not stay in the temp folder.
                // If the write never happened, File.Delete on a missing path does not throw.
                File.Delete(tempPath);
            }
        }

        /// <summary>
        /// Converts the provided X509 certificate to a PFX formatted X509Certificate2 using in-memory key storage.
        /// In case of conversion errors, falls back to a transient file based conversion.
        /// </summary>
        /// <param name="certificate">The X509 certificate to be converted into PFX format</param>
        /// <param name="password">The password-based encryption to be applied for further key protection</param>
        /// <returns>A new instance of X509 certificate generated according to provided parameters</returns>
        public static X509Certificate2 ConvertCertificateToPfxInMemory(X509Certificate2 certificate, string password)
        {
            // Any exception from the in-memory import leads to the file-based retry with the same
            // password and flags.
            try
            {
                return ConvertCertificateToPfxInMemoryInternal(certificate, password);
            }
            catch
            {
                return ConvertCertificateToPfx(certificate, password);
            }
        }

        /// <summary>
        /// Determines whether the provided exception indicates that certificate conversion
        /// to the PFX format is not supported due to platform limitations or restrictions.
        /// </summary>
        /// <param name="ex">The exception to evaluate for certificate conversion limitations</param>
        /// <returns>True if the exception indicates a conversion limitation; otherwise, false</returns>
        private static bool IsPfxConversionNotSupported(Exception ex)
        {
            return ex is CryptographicException || ex is System.PlatformNotSupportedException;
        }

        /// <summary>
        /// Converts an X509 certificate to PFX format stored in-memory using specified password and flags.
        /// </summary>
        /// <param name="certificate">The X509 certificate to convert.</param>
        /// <param name="password">The password to protect the PFX file stored in-memory.</param>
        /// <returns>The converted X509 certificate in PFX format.</returns>
        private static X509Certificate2 ConvertCertificateToPfxInMemoryInternal(X509Certificate2 certificate, string password)
        {
            // Export a byte-encoded certificate and password to a PFX file in memory
            byte[] rawCert = certificate.Export(X509ContentType.Pfx, password);
            // These are the same flags as the file-based path, so both routes give certificates
            // with the same key storage.
            X509KeyStorageFlags x509KeyStorageFlags = X509KeyStorageFlags.MachineKeySet
                                                    | X509KeyStorageFlags.Exportable
                                                    | X509KeyStorageFlags.PersistKeySet;
            return new X509Certificate2(rawCert, password, x509KeyStorageFlags);
        }


        /// <summary>
        /// Converts the provided X509 certificate to PFX format using a randomly
        /// generated password before delegating to the primary certificate conversion method.
        /// </summary>
        /// <param name="certificate">The X509 certificate whose private key is to be transferred to PFX format</param>
        /// <returns>A new X509 certificate in PFX format containing the provided certificate's private key</returns>
        public static X509Certificate2 ConvertCertificateToPfxRandomPwd(X509Certificate2 certificate)
        {
            // The password is dropped after this call. It only protects the intermediate PFX bytes
            // and the temp file.
            string password = GeneratePassword();
            return ConvertCertificateToPfx(certificate, password);
        }

        /// <summary>
        /// Generates a random password consisting of a new GUID concatenated with the current UTC date/time as a string.
        /// </summary>
        private static string GeneratePassword()
        {
            // DateTime.ToString() uses the current culture, so the exact format varies by machine.
            return Guid.NewGuid() + DateTime.UtcNow.ToString();
        }
    }
}
