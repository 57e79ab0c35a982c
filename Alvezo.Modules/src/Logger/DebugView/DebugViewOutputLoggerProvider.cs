/*
 * Logger provider that builds a generic LoggerProvider for DebugViewOutputLogger through
 * ActivatorUtilities, so the service provider supplies its constructor arguments. It then forwards
 * CreateLogger and Dispose to that inner provider.
 */
namespace Alvezo.Modules.Logger.DebugView;

using System;
using Helper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

public class DebugViewOutputLoggerProvider : ILoggerProvider
{
    private readonly LoggerProvider<DebugViewOutputLogger, DebugViewOutputLoggerOptions> _loggerProvider;

    public DebugViewOutputLoggerProvider(IServiceProvider provider)
    {
        // Created once per provider instance; every logger it makes comes from this inner
        // provider.
        _loggerProvider = ActivatorUtilities.CreateInstance<
            LoggerProvider<DebugViewOutputLogger, DebugViewOutputLoggerOptions>>(provider);
    }

    public ILogger CreateLogger(string categoryName) => _loggerProvider.CreateLogger(categoryName);

    public void Dispose() => _loggerProvider.Dispose();
}
