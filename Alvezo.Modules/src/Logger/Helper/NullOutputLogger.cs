/*
 * Logger that drops everything: it ignores its category, reports every level as disabled and
 * ignores Log calls. BeginScope returns one static scope object that all instances share.
 */
using Alvezo.Modules.Logger.DebugView;
using Microsoft.Extensions.Logging;
namespace Alvezo.Modules.Logger.Helper;

public class NullOutputLogger : ILogger
{
    public NullOutputLogger(string category)
    {
    }

    IDisposable? ILogger.BeginScope<TState>(TState state) => _scope;

    public bool IsEnabled(LogLevel logLevel) => false;
    
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
    }

    static readonly DebugViewOutputLoggerScope _scope = new DebugViewOutputLoggerScope();
}
