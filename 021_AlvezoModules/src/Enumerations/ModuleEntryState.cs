namespace Alvezo.Modules.Enumerations;

/// <summary>
///     State in which a module can be (during internal processing)
/// </summary>
public enum ModuleEntryState
{
    /// <summary>
    /// Steps a module passes through; the three failure values tell where it stopped.
    /// </summary>
    Added,
    Running,
    Completed,
    Failed,
    InitFailed,
    ConfigureFailed
}
