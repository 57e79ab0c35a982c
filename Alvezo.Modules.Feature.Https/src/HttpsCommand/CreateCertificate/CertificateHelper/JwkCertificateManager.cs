using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.IdentityModel.Tokens;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    public class JwkCertificateManager
    {
        /// <summary>
        /// Extracts the public key from a given X509 certificate and packages it into a JsonWebKey (JWK).
        /// </summary>
        /// <param name="certificate">The X509 certificate from which to extract the public key.</param>
        /// <returns>A JsonWebKey (JWK) containing the certificate's public key and metadata.</returns>
        public static JsonWebKey GetPublicJwkFromCertificate(X509Certificate2 certificate)
        {
            RSA? rsa = certificate.GetRSAPublicKey();
            // Passing false exports only the public parameters. A certificate without an RSA key
            // gives a null rsa here and ends in the exception below.
            RSAParameters? rsaParameters = rsa?.ExportParameters(false);

            // ExportParameters returns a struct, so the null check is what catches certificates
            // without an RSA key.
            if (rsaParameters == null || !rsaParameters.HasValue)
            {
                throw new InvalidOperationException("Certificate does not contain a public RSA key.");
            }

            // Kid is the certificate thumbprint, so a verifier can match a token's kid back to
            // this certificate. N and E are base64url without padding, as JWK requires.
            return new JsonWebKey
            {
                Kty = "RSA",
                Kid = certificate.Thumbprint,
                Use = "sig",
                Alg = "RS256",
                N = Base64UrlEncoder.Encode(rsaParameters.Value.Modulus),
                E = Base64UrlEncoder.Encode(rsaParameters.Value.Exponent)
            };
        }
        /// <summary>
        /// Generates a JSON Web Key Set (JWKS) from the provided X509 certificate.
        /// </summary>
        /// <param name="certificate">The X509 certificate containing the public key to convert to JWKS format.</param>
        /// <returns>A JSON string representing the JWKS format of the provided certificate's public key.</returns>
        public static string GenerateJwkSet(X509Certificate2 certificate)
        {
            JsonWebKey jwk = GetPublicJwkFromCertificate(certificate);
            JsonWebKeySet jwkSet = new JsonWebKeySet();
            // The set always holds exactly one key.
            jwkSet.Keys.Add(jwk);
            return JsonSerializer.Serialize(jwkSet);
        }

        /// <summary>
        /// Generates an X509 certificate to be used for authentication purposes.
        /// The certificate is generated using a predefined configuration for root signing.
        /// </summary>
        /// <returns>An X509Certificate2 instance representing the generated authentication certificate.</returns>
        public static X509Certificate2 GenerateCertificate4Authentication()
        {
            // The 32-day lifetime overrides the 36500-day default. Passing false for
            // noDefaultSettings keeps the default subject fields.
            SslCertificateCreateConfig config = new SslCertificateCreateConfig("DONOTUSEtestcertsigning", false) { ExpirationInDaysFromCurrentTime = 32 };
            // The root signing type gives server auth, client auth and authority key identifier
            // OIDs. The DNS and IP lists are empty.
            CertConfig certConfig = new CertConfig(new CertificateProperties(CertificateRequestBuilder.CertificateTypes.RootSigningCertificate, new List<string> { }, new List<string> { }), config);
            return CertificateBuilder.Create(certConfig, "unknownpwd-dontuse", CertificateBuilderDefault.UseDefaultDnsAndIp, null, null);
        }
    }

    public class OidConstants
    {
        public OidConstants()
        {
        }

        /// <summary>
        /// 1.3.6.1.5.5.7.3.x are the extended key usage ids for server and client auth. 2.5.29.x
        /// are X.509 extension ids.
        /// </summary>
        public static readonly Oid ServerAuthentication = new Oid("1.3.6.1.5.5.7.3.1");
        public static readonly Oid ClientAuthentication = new Oid("1.3.6.1.5.5.7.3.2");
        public static readonly Oid SubjectAlternativeName = new Oid("2.5.29.17");
        public static readonly Oid AuthorityKeyIdentifierOid = new Oid("2.5.29.35");
        public static readonly Oid SubjectKeyIdentifierOid = new Oid("2.5.29.14");
    }
}
