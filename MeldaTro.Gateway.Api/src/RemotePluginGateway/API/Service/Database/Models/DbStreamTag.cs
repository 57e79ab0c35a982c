using System.Text.Json.Serialization;

namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Special tag of a stream, used to identify whether the stream is a live stream, recording (playback) stream or any other use case.
/// </summary>
[
    JsonConverter(typeof(JsonStringEnumConverter))
]
public enum DbStreamTag
{
    /// <summary>
    /// Live stream of the device.
    /// </summary>
    Live,

    /// <summary>
    /// Recording (playback) stream of the device.
    /// </summary>
    Recording
}
