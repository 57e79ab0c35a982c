/*
 * Holds a module's run settings: termination behavior, run type, timeout and exit mode are fixed
 * at construction, while EnvironmentName can be set afterwards and may be null.
 */
using Alvezo.Modules.Enumerations;

namespace Alvezo.Shared.Modules.Options;

public class ApplicationRunOptions
{
    public ApplicationRunOptions(TerminationBehavior terminationBehavior, ModuleRunType runType, int timeout, RunModuleExitMode exitMode)
    {
        TerminationBehavior = terminationBehavior;
        RunType = runType;
        Timeout = timeout;
        ExitMode = exitMode;
    }

    public TerminationBehavior TerminationBehavior { get; }
    public ModuleRunType RunType { get; }
    public int Timeout { get; }
    public RunModuleExitMode ExitMode { get; }

    public string? EnvironmentName { get; set; }
}
