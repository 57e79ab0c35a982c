#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Utils;

/// <summary>
/// Provides a factory method for creating strongly-typed loggers using the Microsoft.Extensions.Logging framework.
/// </summary>
/// <remarks>This factory configures a logging infrastructure that outputs log messages to the console and debug output. It is suitable for development and diagnostics scenarios.</remarks>
public class LoggerFactory
{
    /// <summary>
    /// Builds a new ILoggerFactory on every call and never disposes it, so each logger has its own
    /// console and debug providers.
    /// </summary>
    public ILogger<T> Create<T>() where T : class
    {
        ILoggerFactory factory = Microsoft.Extensions.Logging.LoggerFactory.Create(builder =>
        {
            builder.AddConsole()
                   .AddDebug();   // for VS output window
        });
        return factory.CreateLogger<T>();
    }
}
