namespace Alvezo.Modules.Enumerations;

/// <summary>
/// Whether Run returns immediately or keeps executing.
/// </summary>
public enum RunModuleExitMode
{
    ExitImmediately,
    ContinueExecution,
    /// <summary>Waits for all running tasks before Run returns, as ContinueExecution.</summary>
    WaitAllCompleted = ContinueExecution
}
