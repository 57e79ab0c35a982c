namespace Alvezo.Modules.Enumerations;

/// <summary>
/// Whether Run returns immediately or keeps executing.
/// </summary>
public enum RunModuleExitMode
{
    ExitImmediately,
    ContinueExecution
}
