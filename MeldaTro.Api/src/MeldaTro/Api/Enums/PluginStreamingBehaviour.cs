namespace MeldaTro.Api.Enums;

/// <summary>
/// StreamingBehaviour describes how many streams the plugin can handle and with what requirements
/// </summary>
public enum PluginStreamingBehaviour
{
    /// <summary>
    /// Single streaming means the plugin can only handle one stream in best quality
    /// </summary>
    Single = 0,

    /// <summary>
    /// Dual streaming means the plugin can handle two streams at the same time, but the 
    /// second stream will be in a lower quality
    /// </summary>
    Dual,

    /// <summary>
    /// DSS means the plugin can handle multiple streams at the same time, but the quality will be decrease in 
    /// segments e.g. [max, 1920x1080, 1280x720,720x576(treshold) min 320x240] because higher resolutions would exceed 
    /// the allowed bandwith.
    /// </summary>
    DSS,

    // Names the SDK (MeldaTro.Sdk) and the ONVIF library (MeldaTro.Lib.Onvif) use.
    Individually, MergedStreams, DynamicStreamSelection, PluginSteeringRequestedStreams, LowLatency, HighQuality, DualStream
}
