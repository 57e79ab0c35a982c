/*
 * Holds logger settings; the defaults leave logging off and unfiltered.
 */
namespace MeldaTro.Gateway.Metadata.Logging;

public class MetadataLoggerOptions
{
    public enum LoggingFilterMode
    {
        NoFilter,
        Include,
        Exclude
    };

    public bool Enabled { get; set; }
    public string LogDir { get; set; } = "metadata_log";
    public LoggingFilterMode FilterMode { get; set; } = LoggingFilterMode.NoFilter;
    /// <summary>
    /// Allow list under Include, deny list under Exclude, ignored under NoFilter.
    /// </summary>
    public List<Guid> FilterModuleIds { get; set; } = [];
}
