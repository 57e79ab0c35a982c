namespace Alvezo.Modules.Enumerations;

/// <summary>
///     Which termination behavior shall be active for  modules <see cref="IModuleBuilder.Run" />
/// </summary>
public enum TerminationBehavior : int
{
    /// <summary>
    /// The default of Run.
    /// </summary>
    SimplyWaitForRunningModules,
    WaitForExternalModuleBuilderStop,
    /// <summary>Runs until the modules end or Stop is called; no separate behaviour.</summary>
    StopAfterCurrentIteration = SimplyWaitForRunningModules
}
