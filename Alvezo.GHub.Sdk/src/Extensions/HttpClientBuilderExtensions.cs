using Alvezo.GHub.Sdk.Handlers;
using Alvezo.GHub.Sdk.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Extensions;

/// <summary>
/// Server certificate checks for the hub clients, decided when the handler is built: with
/// HubSDKConfig:UseValidation off, self-signed hub certificates are accepted.
/// </summary>
public static class HttpClientBuilderExtensions
{
    public static IHttpClientBuilder ConfigureDynamicSslValidation(this IHttpClientBuilder builder)
    {
        return builder.ConfigurePrimaryHttpMessageHandler(sp =>
        {
            var useValidation = sp.GetRequiredService<IFeatureFlagService>().IsSslValidationEnabled();
            return new SslCertificateValidationHandler(!useValidation, sp.GetService<ILogger<SslCertificateValidationHandler>>())
                .CreateSocketsHttpHandler();
        });
    }
}
