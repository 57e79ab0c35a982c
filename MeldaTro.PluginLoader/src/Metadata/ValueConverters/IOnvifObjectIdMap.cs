namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

/// <summary>
/// Maps ONVIF identifiers to object ids.
/// </summary>
public interface IOnvifObjectIdMap
{
    /// <summary>
    /// Returns the object id for the given ONVIF id.
    /// </summary>
    Guid GetObjectIdByOnvifId(string onvifId);
}
