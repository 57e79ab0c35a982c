namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Interface for the factory that overrides the default application runner creation strategy.
    /// This interface allows for customization of how application runners are initialized and managed.
    /// It can be used to implement different runner configurations or behaviors based on application needs.
    /// </summary>
    public interface IOverrideApplicationRunnerFactory
    {
        /// <summary>
        /// Receives the base factory so that a custom runner can wrap or delegate to the default
        /// runner.
        /// </summary>
        IApplicationRunner Create(IApplicationRunnerFactory baseRunnerFactory);
    }
}
