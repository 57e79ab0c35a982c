using System.Text.Json.Serialization;

namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// List of pre-defined codecs between languages etc. for video encoding.
/// On encoder devices (Alvezo or other hardware) an encoder might produce codecs
/// that do not belong to these pre-defined ones. 
/// </summary>
[
    JsonConverter(typeof(JsonStringEnumConverter))
]
public enum DbVideoEncoding
{
    /// <summary>
    /// JPEG picture (not moved, so picture only)
    /// </summary>
    Jpeg,

    /// <summary>
    /// H.264 or AVC
    /// </summary>
    H264,
    /// <summary>
    /// H.265 or HEVC
    /// </summary>
    H265
}
