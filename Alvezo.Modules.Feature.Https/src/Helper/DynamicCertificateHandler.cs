/*
 * Holds a single replaceable listen certificate that one interface reads and the other sets. It
 * starts as null, and each set overwrites the previous value.
 */
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Helper;

public class DynamicCertificateHandler : IDynamicCertificateLoader, IDynamicCertificateSetter
{
	/// <summary>
	/// Stays null until a setter call supplies a certificate; setting null clears it again.
	/// </summary>
	private X509Certificate2? _dynamicListenCertificate;
	private readonly ILogger _logger;

	public DynamicCertificateHandler(ILogger<DynamicCertificateHandler> logger)
	{
		_dynamicListenCertificate = null;
		_logger = logger;
	}

	/// <summary>
	/// Gets the current dynamic listening certificate
	/// </summary>
	/// <returns><see cref="X509Certificate2"/></returns>
	public X509Certificate2? GetDynamicListCertificate()
	{
		return _dynamicListenCertificate;
	}

	public void SetDynamicListenCertificate(X509Certificate2? newListenCertificate)
	{
		// firstTime is true whenever no certificate is currently held; the value logged as
		// newIsNull is true when a non-null certificate is passed in.
		_logger.LogInformation("Reset dynamic interface: firstTime = {firstTime}, newCertValid = {newIsNull}", _dynamicListenCertificate == null, newListenCertificate != null);
		_dynamicListenCertificate = newListenCertificate;
	}
}
