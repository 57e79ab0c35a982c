using Alvezo.Modules.Feature.Audit.Client.Config;

namespace Alvezo.Modules.Feature.Audit.Client.Interfaces;

    
/// <summary>
/// Lookups use the exporter name; the client name prefix is added inside.
/// </summary>
public interface IAuditClientFactory
{
    /// <summary>
    /// returns the http client created for the given audit destination
    /// </summary>
    /// <param name="destinationName"></param>
    /// <returns>httpclient for exporter</returns>
    HttpClient CreateClient(string destinationName);
}
public interface IAuditClientFactoryDestinations
{
    void AddOrUpdateDestination(AuditDestination destination);
}

/// <summary>
/// Registers the HTTP client first and then the queue, so the sender can always find its client.
/// </summary>
public interface IAuditLoggerDestinations 
{
    void AddDestination(AuditDestination destination);
}
