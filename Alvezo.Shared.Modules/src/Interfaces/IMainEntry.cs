namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Entry point for applications whose main logic runs as a task after start-up.
/// </summary>
public interface IMainEntry : IMainBase
{
    /// <summary>
    /// Executes the main logic of the application.
    /// </summary>
    /// <param name="token">A cancellation token for aborting the main logic as soon as possible.</param>
    /// <returns>
    /// A task representing the asynchronous work.
    /// </returns>
    Task MainAsync(CancellationToken token = default);
}
