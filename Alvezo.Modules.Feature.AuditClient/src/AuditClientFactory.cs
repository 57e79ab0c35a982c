/*
 * Keeps one HttpClient per audit destination in a concurrent map keyed by a prefixed exporter
 * name, and hands the stored instances out on request. The constructor reads the configured
 * destination list and builds a client for each entry; later additions arrive through
 * AddOrUpdateDestination. Each client gets a fresh handler from the injected handler source, the
 * destination endpoint as its base address and a JSON Accept header. CreateClient returns the
 * stored instance rather than making a new one, so every caller asking for the same exporter
 * shares one client.
 */
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Audit.Client.Interfaces;
using Alvezo.Modules.Feature.Https;
using Microsoft.Extensions.Options;
using System.Collections.Concurrent;


namespace Alvezo.Modules.Feature.Audit.Client;




/// <summary>
/// is use for access to multiple http clients for audit exporters. 
/// </summary>
public class AuditClientFactory :
    IAuditClientFactory,
    IAuditClientFactoryDestinations
{
    private readonly ConcurrentDictionary<string, HttpClient> _createdClients = new();
    private readonly IGetDefaultHttpMessageHandler _getDefaultHttpMessageHandler;

    /// <summary>
    /// The key is the constant prefix plus the exporter name: "AuditClient_" and "siem" give
    /// "AuditClient_siem". Init compares names by the same rule.
    /// </summary>
    public string BuildClientName(string exporterName) => FeatureAuditClientConstants.AuditHttpClientBaseName + exporterName;

    public AuditClientFactory(
        IHttpClientFactory httpClientFactory,
        IGetDefaultHttpMessageHandler getDefaultHttpMessageHandler,
        IOptions<AuditDestinationServersConfig> config)
    {
        _getDefaultHttpMessageHandler = getDefaultHttpMessageHandler;
        if (config.Value != null)
            Init(config.Value.AuditDestinations);
    }
    private void Init(ICollection<AuditDestination> destinations)
    {
        // A null or empty destination list disposes and drops every stored client.
        if (destinations == null || !destinations.Any())
        {
            Clear(); 
        }
        else
        {
            foreach (var dest in destinations)
            {
                UpdateOrCreateClient(dest);
            }
            // The second pass drops any stored client whose name matches none of the destinations
            // in the list.
            foreach (var clientName in _createdClients.Keys)
            {
                if (!destinations.Any(d => FeatureAuditClientConstants.AuditHttpClientBaseName + d.ExporterName == clientName))
                {
                    RemoveClient(clientName);
                }
            }
        }        
    }
    public void AddOrUpdateDestination(AuditDestination destination)
    {

        UpdateOrCreateClient(destination);

    }

    private void UpdateOrCreateClient(AuditDestination destination)
    {
        var clientName = BuildClientName(destination.ExporterName);
        var handler = _getDefaultHttpMessageHandler.GetNewDefaultHandler();
        HttpClient client = new HttpClient(handler);
        
        // An endpoint that Uri cannot parse throws here, before anything is stored, so the map
        // keeps its earlier entry for that name.
        client.BaseAddress = new Uri(destination.Endpoint);

        // hier Content-Type oder andere Header setzen, je nach Protokoll
        if (destination.Protocol == Alvezo.Shared.Modules.Feature.Audit.Common.AuditExporterFormat.Json)
        {
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }
        else
        {
            // Any format other than Json throws, and when this runs from the constructor the
            // factory is not built.
            throw new Exception($"Protocol '{destination.Protocol}' not supported. todo implement");
        }


        // On a repeated name the update delegate disposes the client already stored under it
        // before the new one takes its place.
        _createdClients.AddOrUpdate(clientName, client, (key, oldValue) =>
        {
            oldValue?.Dispose();
            return client;
        });
    }
    private void RemoveClient(string clientName)
    {
        if (_createdClients.TryRemove(clientName, out var client))
        {
            client?.Dispose();
        }
    }
    private void Clear()
    {
        // dispose all created clients
        foreach (var client in _createdClients.Values)
        {
            client.Dispose();
        }
        _createdClients.Clear();
    }


    /// <summary>
    /// Returns the stored client for the exporter name; an unknown name throws instead of creating
    /// a client, so a destination must be registered first.
    /// </summary>
    public HttpClient CreateClient(string destinationName)
    {
        var clientName = BuildClientName(destinationName);
        if (_createdClients.TryGetValue(clientName, out var client))
        {
            return client;
        }
        throw new Exception($"Client for destination '{clientName}' not found.");
    }
}
