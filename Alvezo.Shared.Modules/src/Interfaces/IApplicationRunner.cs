namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Defines the contract for an application runner within the modular architecture framework.
/// </summary>
public interface IApplicationRunner
{
    /// <summary>
    /// Gets the name of the application.
    /// </summary>
    string ApplicationName { get; }

    /// <summary>
    /// Runs the application asynchronously.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task RunAsync();

    /// <summary>
    /// Stops the application asynchronously.
    /// </summary>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous shutdown operation.
    /// </returns>
    Task StopAsync(CancellationToken cancellationToken);

    /// <summary>
    /// Ensures that all system modules are running.
    /// </summary>
    /// <returns>A value task that represents the asynchronous operation.</returns>
    ValueTask EnsureAllSystemModulesRunning();
}
