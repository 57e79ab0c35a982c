/*
 * Creates an HttpClient by name, or a default HTTPS client.
 */
using System.Net.Http;

namespace Alvezo.Modules.Feature.Https.Interfaces;

public interface ICoreFrameworkHttpsClientFactory
{
    HttpClient CreateCoreFrameworkHttpsClient(string name);

    HttpClient CreateDefaultHttpsClient();
}
