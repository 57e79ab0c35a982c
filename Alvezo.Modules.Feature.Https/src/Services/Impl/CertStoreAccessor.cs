/*
 * Builds certificate loaders that are each bound to one store configuration. CertStoreAccessor
 * uses ActivatorUtilities to construct a StoreCertificateLoader, passing the HttpsStoreCertConfig
 * directly and resolving the logger from the service provider. Each loader opens its store once in
 * the constructor, then answers thumbprint and subject lookups through the CertStore helpers and
 * logs every hit or miss. The factory keeps no reference to the loaders it creates; disposing a
 * loader disposes its store.
 */
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Helper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Services.Impl
{
	public class CertStoreAccessor : ICertificateLoaderFactory
	{
		private readonly ILogger _logger;
		private readonly IServiceProvider _serviceProvider;

		public CertStoreAccessor(IServiceProvider serviceProvider, ILogger<CertStoreAccessor> logger)
		{
			_serviceProvider = serviceProvider;
			_logger = logger;
		}

		public ICertificateLoader CreateLoaderForStore(HttpsStoreCertConfig certConfigStore)
		{
			// The config is supplied as an explicit argument, while the constructor's other
			// parameter, the logger, comes from the container.
			return ActivatorUtilities.CreateInstance<StoreCertificateLoader>(_serviceProvider, certConfigStore);
		}
	}

	internal sealed class StoreCertificateLoader : ICertificateLoader, IDisposable
	{
		private readonly X509Store _store;
		private readonly ILogger _logger;
		private bool isDisposed = false;

		public StoreCertificateLoader(HttpsStoreCertConfig certConfigStore, ILogger<StoreCertificateLoader> logger)
		{
			_store = CertStore.OpenStoreBasedOnConfiguration(certConfigStore, logger);
			_logger = logger;
		}


		/// <summary>
		/// On a miss this returns false and leaves certificate null, which lets
		/// TryLoadCertificateByConfig fall back to subject lookup.
		/// </summary>
		public bool TryLoadCertificateByThumbprint(string fingerprint, [NotNullWhen(true)] out X509Certificate2? certificate)
		{
			certificate = CertStore.GetCertificateFromStoreByThumbprint(_store, fingerprint);
			if (certificate is not null)
			{
				_logger.LogInformation("Using client authentication certificate found by thumbprint = {CertificateConfigThumbprint} from store: {store.Name}", fingerprint, _store.Name);
				return true;
			}
			else
				_logger.LogError("Client authentication certificate was not found by thumbprint = {CertificateConfigThumbprint} from store: {store.Name}", fingerprint, _store.Name);
			return false;
		}

		public bool TryLoadCertificateBySubject(string subject, [NotNullWhen(true)] out X509Certificate2? certificate)
		{
			certificate = CertStore.GetCertificateFromStoreBySubject(_store, subject);
			if (certificate is not null)
			{
				_logger.LogInformation("Using client authentication certificate found by subject = {searchSubject}", subject);
				return true;
			}
			else
				_logger.LogError("Client authentication certificate was not found by subject = {searchSubject}", subject);
			return false;
		}

		/// <summary>
		/// This runs only once, and later calls do nothing; the store is released only on the
		/// explicit Dispose path.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				if (disposing)
				{
					_store.Dispose();
				}
				isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
	}
}
