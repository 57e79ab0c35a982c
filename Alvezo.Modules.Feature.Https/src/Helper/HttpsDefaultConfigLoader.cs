/*
 * Applies HSTS and HTTPS redirection to the request pipeline from the default options. It also
 * reads typed settings sections directly from configuration, without the host's service provider.
 * LoadAndInit resolves HttpsDefaultConfig from DI, uses a fresh instance if the options value is
 * null, configures the pipeline and then logs the effective settings as JSON. The static getters
 * each build a configuration through HttpsCommandsConfiguration, bind one section into a throwaway
 * service container and return the bound object.
 */
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.HttpsCommand;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace Alvezo.Modules.Feature.Https.Helper;

public class HttpsDefaultConfigLoader
{
	public static void LoadAndInit(IRequestPipelineBuilder pipeline, IServiceProvider serviceProvider)
	{
		var logger = serviceProvider.GetRequiredService<ILogger<FeatureHttps>>();

		var optionsDefault = serviceProvider.GetRequiredService<IOptions<HttpsDefaultConfig>>();
		var defaultSettings = optionsDefault?.Value;
		// The fallback instance means the pipeline and log always get a config object, with
		// default property values when nothing was bound.
		var defaultConfig = defaultSettings ?? new HttpsDefaultConfig();
		InitHttpsDefaultConfig(pipeline, defaultConfig);

		var json = JsonSerializer.Serialize(defaultConfig);
		logger.LogInformation("using Alvezo.Modules.Feature.Https default configuration: {json}", json);
	}

	private static void InitHttpsDefaultConfig(IRequestPipelineBuilder pipeline, HttpsDefaultConfig defaultConfig)
	{
		// HSTS is registered before redirection; with both flags false the pipeline is left
		// untouched.
		if (defaultConfig.UseHsts)
			pipeline.UseHsts();

		if (defaultConfig.UseHttpsRedirection)
			pipeline.UseHttpsRedirection();
	}

	public static HttpsDefaultConfig GetHttpsDefaultConfigFromAppsettings(ILogger? logger = null)
	{
		return GetConfigFromAppsettings<HttpsDefaultConfig>(HttpsDefaultConfig.DefaultRootKey, logger);
	}

	public static HttpClientToServerAuthCertificateConfig GetHttpsClientToServerAuthConfigAppsettings(ILogger? logger = null)
	{
		return GetConfigFromAppsettings<HttpClientToServerAuthCertificateConfig>(HttpClientToServerAuthCertificateConfig.DefaultRootKey, logger);
	}

	public static HttpsCertificateAuthenticationConfig GetHttpsAuthCertificateConfigFromAppsettings()
	{
		return GetConfigFromAppsettings<HttpsCertificateAuthenticationConfig>(HttpsCertificateAuthenticationConfig.DefaultRootKey);
	}

	public static HttpsStoreCertConfig GetHttpsSslCertificateConfigFromAppsettings()
	{
		return GetConfigFromAppsettings<HttpsStoreCertConfig>(HttpsStoreCertConfig.DefaultRootKey);
	}

	/// <summary>
	/// Binding goes through Configure and IOptions, so a missing section yields a T with its
	/// default property values rather than null.
	/// </summary>
	public static T? GetConfigFromAppsettings<T>(string rootKeyInAppsettings, ILogger? logger = null) where T : class
	{
		IConfiguration configuration = InitConfiguration(logger);

		// setup services
		IServiceCollection services = new ServiceCollection();
		var section = configuration.GetSection(rootKeyInAppsettings);
		services.Configure<T>(section);
		// Each call builds a new container, so repeated calls re-read and re-bind configuration
		// instead of sharing one instance.
		var serviceProvider = services.BuildServiceProvider();
		var options = serviceProvider.GetRequiredService<IOptions<T>>();
		var result = options.Value;
		return result;
	}

	private static IConfiguration InitConfiguration(ILogger? logger = null)
	{

		// Configuration sources come from HttpsCommandsConfiguration.InitConfiguration, so every
		// getter reads the same sources the command handling uses.
		var commands = new HttpsCommandsConfiguration();
		var configuration = commands.InitConfiguration(logger);
		return configuration;
	}
}
