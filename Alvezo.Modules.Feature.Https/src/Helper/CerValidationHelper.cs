/*
 * Reports whether a certificate lists a given extended key usage by scanning its enhanced key
 * usage extensions and comparing OID value strings.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Helper;

public class CerValidationHelper
{
	public static bool CheckIfCertSupportsOid(X509Certificate2 cert, Oid searchOid)
	{
		var result = cert.Extensions.Where(o =>
		{
			switch (o)
			{
				case X509EnhancedKeyUsageExtension extension:
					var oidEnum = extension.EnhancedKeyUsages.GetEnumerator();
					while (oidEnum.MoveNext())
					{
						var current = oidEnum.Current;
						var foundOid = current
							   ?.Value
							   ?.Equals(searchOid.Value);
						// A null Oid or null Value gives null, which GetValueOrDefault treats as
						// no match; string Equals is ordinal, so the dotted OID text must match
						// exactly.
						if ((foundOid).GetValueOrDefault()) return true;
					}
					break;
			}
			return false;
		}).Any();

		return result;
	}
}
