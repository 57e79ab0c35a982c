using Alvezo.Modules.Feature.Https;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Helpers
{
    /// <summary>
    /// Registers a named HttpClient whose primary handler comes from the HTTPS feature.
    /// </summary>
    public static class HttpClientRegistrationExtensions
    {
        public static IServiceCollection RegisterHttpClient(this IServiceCollection services, string httpClientName)
        {
            FeatureHttps.RegisterHttpClient(services, httpClientName);
            return services;
        }
    }
}

namespace Alvezo.Shared.Modules.Extensions
{
}
