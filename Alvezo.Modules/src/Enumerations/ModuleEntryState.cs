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
    ConfigureFailed,
    /// <summary>Names used by callers: init failed, configure (validation) failed, and a state GetModuleState never reports.</summary>
    InitializeFailed = InitFailed,
    InitializeFailedUnstable = ConfigureFailed,
    InitializeNotRequired
}
