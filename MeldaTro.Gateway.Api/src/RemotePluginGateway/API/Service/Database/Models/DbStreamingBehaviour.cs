using System.Text.Json.Serialization;

namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Streaming behavior used if live and recorded media stream are merged together.
/// </summary>
[
    JsonConverter(typeof(JsonStringEnumConverter))
]
public enum DbStreamingBehaviour
{
    /// <summary>
    /// Single mode: The connection is transferring the live media stream. Playback/Recording stream is loaded from recording server only if explicitely requested.
    /// </summary>
    Single,

    /// <summary>
    /// Dual mode: The connection is transferring the live media stream as well as the recorded stream.
    /// </summary>
    Dual,

    /// <summary>
    /// Dual stream with single option: This configuration transfers the live media stream as well as the recording stream, but the option SingleStreamOnly is given. The consuming application will then use either the live or playback stream.
    /// </summary>
    Dss
}
