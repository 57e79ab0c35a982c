namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Stage in which the module initialization terminates prematurely.
    /// </summary>
    public enum ModuleInitializationMode
    {
        /// <summary>
        /// No abort; normal start.
        /// </summary>
        NormalInitializationAndRun,

        /// <summary>
        /// Initialization is canceled after the "Initialization" step; program must be terminated.
        /// </summary>
        PartialInitializationAndLeaveWithoutRun,

        /// <summary>
        /// Normal start in which the modules' entry methods run.
        /// </summary>
        RunEntryMain = NormalInitializationAndRun,
    }
}
