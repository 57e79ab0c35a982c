using Microsoft.Extensions.Logging;

namespace Alvezo.Shared.Modules.Ports;

/// <summary>
/// Interface for a default logger.
/// </summary>
public interface IDefaultLogger
{
    /// <summary>
    /// Only use it from the framework itself!
    /// </summary>
    ILogger<T> GetUninitializedFrameworkLogger<T>();
}
