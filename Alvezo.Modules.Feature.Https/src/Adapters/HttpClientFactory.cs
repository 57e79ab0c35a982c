/*
 * Creates HttpClient instances by resolving the framework IHttpClientFactory on each call and
 * asking it for the client registered under HttpsConstants.HttpClientAuth.
 */
using System;
using System.Net.Http;
using Alvezo.Modules.Feature.Https.Constants;
using Alvezo.Shared.Modules.Ports;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Modules.Feature.Https.Adapters;

public class HttpClientFactory : IGetHttpClient
{
    public HttpClientFactory(IServiceProvider provider)
    {
        _provider = provider;
    }
    private readonly IServiceProvider _provider;
    
    public HttpClient GetAuthHttpClient()
    {
        // GetRequiredService throws InvalidOperationException when no IHttpClientFactory is
        // registered.
        var factory = _provider.GetRequiredService<IHttpClientFactory>();
        return factory.CreateClient(HttpsConstants.HttpClientAuth);
    }
    
}
