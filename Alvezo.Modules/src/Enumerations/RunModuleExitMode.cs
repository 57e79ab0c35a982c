namespace Alvezo.Modules.Enumerations;

/// <summary>
/// Whether Run returns immediately or keeps executing.
/// </summary>
public enum RunModuleExitMode
{
    ExitImmediately,
    ContinueExecution,
    /// <summary>As ContinueExecution, but a run that a step ended (a command-line quit) ends the process once all running tasks completed.</summary>
    WaitAllCompleted
}
