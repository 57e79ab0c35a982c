using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper
{
    public class X509AuthorityKeyIdentifierExtension : X509Extension
    {
        public X509AuthorityKeyIdentifierExtension(X509Certificate2 certificateAuthority, bool critical)
                : base(OidConstants.AuthorityKeyIdentifierOid,
                       EncodeExtension(certificateAuthority), critical)
        {
        }

        private static byte[] EncodeExtension(X509Certificate2 certificateAuthority)
        {
            // The issuer must carry a subject key identifier extension. Its value becomes the
            // keyIdentifier of this extension.
            var pubKeyExtension = certificateAuthority.Extensions
                  .Cast<X509Extension>()
                  .FirstOrDefault(p => p.Oid?.Value == OidConstants.SubjectKeyIdentifierOid.Value);

            if (pubKeyExtension == null)
                throw new ArgumentException("EncodeExtension - invalid subject key identifier");

            var rawSubjectKey = pubKeyExtension.RawData;
            // Raw = 04 14 <keyIdentifier>
            //    04 = TAG OCTETSTRING
            //    14 = LEN 20 bytes
            //    followed by 20 bytes

            var arraySegment = new ArraySegment<byte>(rawSubjectKey, 2, rawSubjectKey.Length - 2);
            // Skipping two bytes assumes a short-form DER length, which means an identifier under
            // 128 bytes.
            var keyIdentifier = arraySegment.ToArray();

            //Create a new buffer that is sufficient to hold the new data
            var authorityKeyIdentifier = new byte[keyIdentifier.Length + 4];
            // The fixed length bytes fit only a 20-byte identifier: 2 + 20 = 22 bytes of sequence
            // content and 4 + 20 = 24 bytes in total. The issuer's identifier must therefore be
            // exactly 20 bytes.
            authorityKeyIdentifier[0] = 48; // TAG -> SEQUENCE
            authorityKeyIdentifier[1] = 22; // Len: 22 bytes
            authorityKeyIdentifier[2] = 128; // Tag 1 Context specific
            authorityKeyIdentifier[3] = 20; // keyIdentifier keysize 20 bytes

            //    30 = TAG SEQUENCE
            //    16 = LEN 22 bytes
            //    80 = keyIdentifier Tag 1 Context specific
            //    14 = keyIdentifier keysize 20 bytes
            //    followed by the keyIdentifier as bytes

            //Insert the keyIdentifier by copy/paste into the new buffer
            keyIdentifier.CopyTo(authorityKeyIdentifier, 4);
            // The result is a DER AuthorityKeyIdentifier that carries only keyIdentifier, with no
            // issuer name or serial.
            return authorityKeyIdentifier;
        }
    }
}
