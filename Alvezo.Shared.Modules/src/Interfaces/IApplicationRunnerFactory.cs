namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Interface for the application runner factory.
/// This factory is responsible for creating instances of application runners,
/// which are responsible for starting and stopping the application lifecycle.
/// It can be overridden to customize the creation of application runners.
/// </summary>
public interface IApplicationRunnerFactory
{
    /// <summary>
    /// Creates a new instance of an application runner.
    /// </summary>
    /// <returns>An instance of <see cref="IApplicationRunner"/> that can be used to start and stop the application lifecycle.</returns>
    IApplicationRunner Create();
}
