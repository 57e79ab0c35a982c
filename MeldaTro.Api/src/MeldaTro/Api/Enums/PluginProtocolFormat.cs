namespace MeldaTro.Api.Enums;

/// <summary>
/// PluginProtocolFormat describes, How a stream or a grabbed picture can be fetched from a device
/// </summary>
public enum PluginProtocolFormat
{
    /// <summary>
    /// Explicit values, so members can be reordered without changing the numbers.
    /// </summary>
    TCP = 0,
    UDP = 1,
    Multicast = 2,
    HTTP = 3,
    HTTPS = 4
}
