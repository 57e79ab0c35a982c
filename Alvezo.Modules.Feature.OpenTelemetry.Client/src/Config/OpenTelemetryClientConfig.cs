namespace Alvezo.Modules.Feature.OpenTelemetry.Client.Config;

/// <summary>
/// Plain settings class with public setters, so configuration binding can fill every property.
/// </summary>
public class OpenTelemetryClientConfig
{
    /// <summary>
    /// Configuration section name this class binds from; renaming it breaks every existing settings
    /// file that uses the old key.
    /// </summary>
    public static readonly string RootKey = "OpenTelemetryClient";

    /// <summary>
    /// Service name, e.g. "{Productname}"
    /// </summary>
    public string OTLServiceName { get; set; } = "{Productname}";

    /// <summary>
    /// Enable .Net console reporting of OpenTelemetry values
    /// </summary>
    public bool EnableConsoleDebugging { get; set; } = false;

    /// <summary>
    /// Enable http traces
    /// </summary>
    public bool EnableHttpInstrumentation { get; set; } = false;

    /// <summary>
    /// Enable AspNetCore traces
    /// </summary>
    public bool EnableAspNetCoreInstrumentation { get; set; } = false;

    /// <summary>
    /// Enable Runtime traces
    /// </summary>
    public bool EnableRuntimeInstrumentation { get; set; } = false;

    /// <summary>
    /// List of exporters
    /// </summary>
    public List<OtlpExporterConfig> Exporters { get; set; } = new List<OtlpExporterConfig>();
}

public class OtlpExporterConfig
{
    /// <summary>
    /// Shared zero-length array so callers can fall back to "no exporters" without allocating a new
    /// one each time.
    /// </summary>
    public static readonly OtlpExporterConfig[] EmptyConfig = Array.Empty<OtlpExporterConfig>();

    /// <summary>
    /// Identifier of exporter
    /// </summary>
    public string ExporterName { get; set; } = String.Empty;

    /// <summary>
    /// Server side endpoint of exporter, root uri's will be appended automatically
    /// </summary>
    public string Endpoint { get; set; } = String.Empty;

    /// <summary>
    /// Protocol to use for exporting data, e.g GRpc or HttpProtobuf
    /// </summary>
    public global::OpenTelemetry.Exporter.OtlpExportProtocol Protocol { get; set; } = global::OpenTelemetry.Exporter.OtlpExportProtocol.HttpProtobuf;

    /// <summary>
    /// Endpoint uri's for traces, metrics and logs
    /// </summary>
    public string OtlpUriTraces { get; set; } = "/v1/traces";
    /// <summary>
    /// Appended to Endpoint like the traces path, so it needs its leading slash.
    /// </summary>
    public string OtlpUriMetrics { get; set; } = "/v1/metrics";
    /// <summary>
    /// Each signal path can be changed on its own for collectors that expose non-default routes.
    /// </summary>
    public string OtlpUriLogs { get; set; } = "/v1/logs";
}
