/*
 * Builds an X.500 subject distinguished name from certificate creation settings. Each configured
 * field gets its attribute prefix, and empty fields are dropped. The remaining fields are joined
 * with ", " and parsed into an X500DistinguishedName. A value containing '=' is rejected with
 * ArgumentException before anything is joined.
 */
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Helper;

public class CertHelper
{
    public static X500DistinguishedName CreateDistinguishedName(SslCertificateCreateConfig config)
    {
        // Create a list of Subject Distinguished Names.
        var distinguishedNames = BuildRdnFromConfig(config);
        // The constructor parses the joined text back into a structured name, so the string format
        // from BuildRdn must stay valid X.500 syntax.
        var x500DistinguishedName = new X500DistinguishedName(distinguishedNames);
        return x500DistinguishedName;
    }

    public static string BuildRdnFromConfig(SslCertificateCreateConfig config)
    {
        // Array order fixes the RDN order in the result: name "srv" and country "DE" with every
        // other field empty give "CN=srv, C=DE".
        var distinguishedNames = BuildRdn(new[]
        {
            CN(config.CertificateName),
            C(config.Country),
            S(config.State),
            O(config.OrganizationName),
            OU(config.OrganizationalUnit),
            STREET(config.Street),
            SN(config.SerialNumber),
        }
        .Where(entry => !string.IsNullOrEmpty(entry)).ToArray());
        return distinguishedNames;
    }

    public static string BuildRdn(string[] rdn)
    {
        var distinguishedNames = string.Join(", ", rdn);
        return distinguishedNames;
    }

    public static string CheckString(string value, string prefix)
    {
        // Returning string.Empty rather than the bare prefix lets the filter in BuildRdnFromConfig
        // drop unset fields entirely.
        if (string.IsNullOrEmpty(value))
            return string.Empty;

        // The check runs only on non-empty values; a value holding '=' would read as a second
        // attribute once joined, so it is refused rather than escaped.
        if (value.Contains('='))
            throw new ArgumentException("Cert OID contains '=' => " + value);

        return prefix + value;
    }

    public static string CN(string name) => CheckString(name, "CN=");

    public static string SN(string serialNumber) => CheckString(serialNumber, "SN=");

    public static string S(string state) => CheckString(state, "S=");

    public static string O(string organizationName) => CheckString(organizationName, "O=");

    public static string C(string country) => CheckString(country, "C=");

    public static string OU(string organizationalUnit) => CheckString(organizationalUnit, "OU=");

    public static string STREET(string street) => CheckString(street, "STREET=");
}
