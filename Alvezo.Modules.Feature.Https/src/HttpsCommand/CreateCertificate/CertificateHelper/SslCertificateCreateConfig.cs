/*
 * Holds the subject fields, host names, addresses, key length and lifetime used to create a
 * certificate, prefilled with defaults. Each constructor either keeps those defaults or calls
 * Clear to blank them first. The name-taking constructor sets the name after clearing, so the name
 * survives.
 */
namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    /// <summary>
    /// Represents the configuration settings for creating an SSL certificate.
    /// </summary>
    public class SslCertificateCreateConfig
    {
        /// <summary>
        /// Upper bound of 36500 days, which is 100 years of 365 days. The field is static and
        /// writable, but the expiration default below is copied at construction, so a change here
        /// only affects instances created afterwards.
        /// </summary>
        public static int MaxExpirationInDaysFromCurrentTime = 36500;

        public IEnumerable<string> DnsNames { get; set; } = Enumerable.Empty<string>();
        public IEnumerable<string> IpAddresses { get; set; } = Enumerable.Empty<string>();
        public string CertificateName { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = "1.0";

        public string Country { get; set; } = "Germany";
        public string State { get; set; } = "Rhineland-Palatinate";
        public string OrganizationName { get; set; } = "Alvezo Gmbh";
        public string OrganizationalUnit { get; set; } = "Technology";
        public string Street { get; set; } = "Example Street 1";
        public int DefaultKeyLengthInBits { get; set; } = 2048;
        public int ExpirationInDaysFromCurrentTime { get; set; } = MaxExpirationInDaysFromCurrentTime;

        public SslCertificateCreateConfig(string certificateName, bool noDefaultSettings = false)
        {
            if (noDefaultSettings)
            {
                Clear();
            }

            CertificateName = certificateName;
        }

        public SslCertificateCreateConfig(bool noDefaultSettings)
        {
            if (noDefaultSettings)
            {
                Clear();
            }
        }
        
        public SslCertificateCreateConfig()
        { 
        }

        /// <summary>
        /// Empties both name lists and every string field, but sets the key length back to 2048 and
        /// leaves the expiration as it was.
        /// </summary>
        public void Clear()
        {
            DnsNames = Enumerable.Empty<string>();
            IpAddresses = Enumerable.Empty<string>();
            CertificateName = string.Empty;
            SerialNumber = string.Empty;
            Country = string.Empty;
            State = string.Empty;
            OrganizationName = string.Empty;
            OrganizationalUnit = string.Empty;
            Street = string.Empty;
            DefaultKeyLengthInBits = 2048;
        }
    }
}
