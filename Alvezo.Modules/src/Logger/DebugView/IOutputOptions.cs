/*
 * Exposes the log level that debug-view output uses by default.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Logger.DebugView;

public interface IOutputOptions
{
    LogLevel DefaultLogLevel { get; }
}
