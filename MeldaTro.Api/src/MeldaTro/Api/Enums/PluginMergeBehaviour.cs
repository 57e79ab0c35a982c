namespace MeldaTro.Api.Enums;

/// <summary>
/// RecordingBehaviour describes, how a plugin can influence the recording of a live stream
/// </summary>
public enum PluginMergeBehaviour
{
    /// <summary>
    /// Values are implicit from 0 upward, so inserting a member shifts every value after it.
    /// </summary>
    BestWins = 0,
    WorstWins,
    LiveWins,
    StorageWins,
    QualityOfStorageWinsButHighestFramerate,
    Undefined,

    // Names the SDK's image module (ImageModuleBase) uses.
    IgnoreStorage, IgnoreAndDowngrade, MergeBothStreams, MergeBothStreamsWithDistance, MergeBothStreamIgnoreStorageSettings
}
