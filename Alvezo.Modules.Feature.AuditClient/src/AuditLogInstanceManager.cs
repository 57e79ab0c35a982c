/*
 * Fans each audit entry out to one AuditLogInstance per configured destination, keyed by exporter
 * name. The constructor builds the instances from the destinations option. AddDestination first
 * registers the HTTP client with the factory and then adds an instance if the name is new.
 * LogAudit writes to the instances one after another, so a full queue on one destination delays
 * the rest, and an exception from one ends the loop for the remaining instances.
 */
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Audit.Client.Interfaces;
using Alvezo.Shared.Modules.Feature.Audit.Common;
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Collections.Concurrent;

namespace Alvezo.Modules.Feature.Audit.Client;

public class AuditLogInstanceManager: IAuditLogger, IAuditLoggerDestinations
{
    private readonly ConcurrentDictionary<string, AuditLogInstance> _auditLogInstances = new();
    private readonly ILogger<AuditLogInstance> _logger;
    private readonly IAuditClientFactoryDestinations _httpClientFactory;
    private readonly IAuditClientFactory _clientFactory;
    private readonly IOptions<AuditPollySettingsConfig> _pollySettings;
    private readonly AuditClientConfig _clientConfig;

    public AuditLogInstanceManager(
       ILogger<AuditLogInstance> logger,
       IAuditClientFactory clientFactory,
       IOptions<AuditDestinationServersConfig> config,
       IOptions<AuditPollySettingsConfig> pollySettings,
       IAuditClientFactoryDestinations httpClientFactory,
       IOptions<AuditClientConfig> clientConfig)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
        _clientFactory = clientFactory;
        _pollySettings = pollySettings;
        // A missing client config falls back to defaults, and every instance shares the same
        // config object.
        _clientConfig = clientConfig.Value ?? new();
        if (config.Value != null)
        {
            Init(config.Value);
        }
    }
    public void AddDestination(AuditDestination destination) 
    {
        _httpClientFactory.AddOrUpdateDestination(destination);
        // GetOrAdd keeps an existing instance for a known name, so that instance stays bound to
        // the destination object it was created with, while the factory's client for that name is
        // replaced.
        _auditLogInstances.GetOrAdd(destination.ExporterName, name => new AuditLogInstance(_logger, _clientConfig, _clientFactory, _pollySettings, destination));
    }
    private void Init(AuditDestinationServersConfig config)
    {
        // Disposes and drops instances whose exporter name is no longer among the configured
        // destinations.
        foreach(var key in _auditLogInstances.Keys)
        {
            if(!config.AuditDestinations.Any(d => d.ExporterName == key))
            {
                if( _auditLogInstances.TryRemove(key, out var instance))
                {
                    instance.Dispose();
                }               
            }
        }

        foreach (var destination in config.AuditDestinations)
        {
            // Instances are not started here; each one starts its sender on its first LogAudit.
            _auditLogInstances.GetOrAdd(destination.ExporterName, name => new AuditLogInstance(_logger, _clientConfig, _clientFactory, _pollySettings, destination));
        }
    }
    public void LogAudit(AuditLogEntryBase baseEntry, TimeSpan? timeout = null)
    {
        foreach (var auditLog in _auditLogInstances.Values)
        {
            auditLog.LogAudit(baseEntry, timeout);
        }
    }
}
