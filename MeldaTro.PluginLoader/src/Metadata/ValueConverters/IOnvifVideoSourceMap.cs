namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

/// <summary>
/// Maps ONVIF video source tokens to module ids.
/// </summary>
public interface IOnvifVideoSourceMap
{
    /// <summary>
    /// Returns the module id for the given video source token.
    /// </summary>
    Guid GetVideoSourceModuleId(string onvifVideoSource);
}
