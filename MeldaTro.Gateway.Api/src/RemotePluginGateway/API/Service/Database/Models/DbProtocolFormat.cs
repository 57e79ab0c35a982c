using System.Text.Json.Serialization;

namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Hardware communication protocol, e.g. TCP or other. Not all devices support all of them.
/// </summary>
[
    JsonConverter(typeof(JsonStringEnumConverter))
]
public enum DbProtocolFormat
{
    /// <summary>
    /// Transmission control protocol
    /// </summary>
    Tcp,

    /// <summary>
    /// User datagram protocol
    /// </summary>
    Udp,

    /// <summary>
    /// Multicast protocol
    /// </summary>
    Multicast,

    /// <summary>
    /// Hypertext transfer protocol (HTTP)
    /// </summary>
    Http,

    /// <summary>
    /// Hypertext transfer protocol (HTTP) with encryption (SSL/TLS)
    /// </summary>
    Https
}
