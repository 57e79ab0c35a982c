/*
 * Option classes bound from configuration: the list of audit destinations, each with an exporter
 * name, endpoint, format and log path, and client settings such as the send queue size.
 */
using Alvezo.Shared.Modules.Feature.Audit.Common;
using System.Collections.Generic;

namespace Alvezo.Modules.Feature.Audit.Client.Config;


public class AuditDestinationServersConfig
{
    public const string RootKey = "AuditDestinationServers";
    public List<AuditDestination> AuditDestinations { get; set; } = new();
}

public class AuditDestinationServerConfigBase
{
    public string ExporterName { get; set; } = string.Empty;
    public string Endpoint { get; set; } = string.Empty;
    public AuditExporterFormat Protocol { get; set; } = AuditExporterFormat.Json;
    public string AuditUriLogs = "/v1/auditentries";
}

public class AuditDestination
{
    public string ExporterName { get; set; } = string.Empty;
    public string Endpoint { get; set; } = string.Empty;
    public AuditExporterFormat Protocol { get; set; } = AuditExporterFormat.Json;
    /// <summary>
    /// A relative path for posting entries, resolved against Endpoint through the client's base
    /// address.
    /// </summary>
    public string AuditUriLogs = "/v1/auditentries";
}

public class AuditClientConfig
{
    public static readonly string RootKey = "AuditClient";
    public bool EnableAuditClient { get; set; } = true;
    /// <summary>
    /// Sets the channel capacity of each destination instance; a value below one makes channel
    /// creation throw.
    /// </summary>
    public int MaxSendQueueLogEntries = 1000;
}
