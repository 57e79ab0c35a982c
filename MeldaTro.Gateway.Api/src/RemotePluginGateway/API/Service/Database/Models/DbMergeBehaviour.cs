using System.Text.Json.Serialization;

namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Merge behavior used if live and recorded media stream are merged together.
/// </summary>
[
    JsonConverter(typeof(JsonStringEnumConverter))
]
public enum DbMergeBehaviour
{
    /// <summary>
    /// Live stream wins for frames of the same frame ID/time, but quality and missing frame rate is still improved from recorded stream.
    /// </summary>
    BestWins,

    /// <summary>
    /// Recorded stream wins for frames of the same frame ID/time, thus might override better live quality.
    /// </summary>
    WorstWins,

    /// <summary>
    /// Live stream always wins, no matter if the live stream is of lower quality than the recorded stream.
    /// </summary>
    LiveWins,

    /// <summary>
    /// Recorded data is always taken if available, no matter if the live stream is of better quality.
    /// </summary>
    StorageWins,

    /// <summary>
    /// Frame merging results in the best possible frame rate, but always prefers better quality from storage.
    /// </summary>
    QualityOfStorageWinsButHighestFramerate,

    /// <summary>
    /// Undefined merge behaviour, so the merger should select a useful one.
    /// </summary>
    Undefined
}
