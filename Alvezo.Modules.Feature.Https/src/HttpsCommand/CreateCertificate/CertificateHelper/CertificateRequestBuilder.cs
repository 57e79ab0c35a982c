using System;
using System.Security.Cryptography;
using System.Numerics;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    /// <summary>
    /// Provides methods to build a collection of Object Identifiers (OIDs) based on certificate types.
    /// </summary>
    public class CertificateRequestBuilder
    {
        /// <summary>
        /// Builds an OID collection based on the provided certificate types.
        /// </summary>
        /// <param name="types">The types of certificates to include in the OID collection.</param>
        /// <returns>An OID collection containing the relevant OIDs for the specified certificate types.</returns>
        public static OidCollection BuildOidCollection(CertificateRequestBuilder.CertificateTypes types)
        {
            // A type not matched below returns an empty collection rather than throwing.
            OidCollection oidCollection = new OidCollection();

            switch (types)
            {
                case CertificateRequestBuilder.CertificateTypes.Ssl:
                    oidCollection.Add(OidConstants.ServerAuthentication);
                    break;
                case CertificateRequestBuilder.CertificateTypes.ClientAuth:
                    oidCollection.Add(OidConstants.ClientAuthentication);
                    break;
                case CertificateRequestBuilder.CertificateTypes.ClientAuthAndSsl:
                    oidCollection.Add(OidConstants.ServerAuthentication);
                    oidCollection.Add(OidConstants.ClientAuthentication);
                    break;
                // Root signing adds the authority key identifier OID to both authentication
                // usages, so it holds everything ClientAuthAndSsl does plus one more.
                case CertificateRequestBuilder.CertificateTypes.RootSigningCertificate:
                    oidCollection.Add(OidConstants.AuthorityKeyIdentifierOid);
                    oidCollection.Add(OidConstants.ServerAuthentication);
                    oidCollection.Add(OidConstants.ClientAuthentication);
                    break;
            }

            return oidCollection;
        }

        /// <summary>
        /// A new member needs its own case in BuildOidCollection, or it gets an empty OID
        /// collection.
        /// </summary>
        public enum CertificateTypes
        {
            Ssl,
            ClientAuth,
            ClientAuthAndSsl,
            RootSigningCertificate
        }
    }
}
