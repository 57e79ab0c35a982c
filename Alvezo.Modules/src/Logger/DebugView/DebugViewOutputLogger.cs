/*
 * ILogger that sends enabled entries to System.Diagnostics.Trace, so they reach any attached trace
 * listeners. The minimum level comes from combining the global default with this logger's own
 * option. Each line is tagged with a level letter and a category of fixed width. Scopes are
 * accepted but carry no state.
 */
namespace Alvezo.Modules.Logger.DebugView;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

public class DebugViewOutputLogger : ILogger
{
    private static readonly DebugViewOutputLoggerScope _scope = new();

    private static readonly int _maxCategoryLength = 15;
    private readonly string _category;

    private readonly LogLevel _level;

    public DebugViewOutputLogger(string category,
        IOptions<DebugViewOutputLoggerOptions> debugViewOutputLogger, IOptions<LogLevelDefault> defaultLogLevel)
    {
        _level = LogLevelDefault.GetResultingLogLevel(defaultLogLevel.Value.Default,
            debugViewOutputLogger.Value.Default);
        // Fixed width of 15: "Alvezo.Modules.Startup" becomes "Alvezo.Modules.", which keeps the
        // start of the name, unlike the console formatter.
        _category = category.Length <= _maxCategoryLength ? category.PadRight(_maxCategoryLength) : category[.._maxCategoryLength];
    }

    /// <summary>
    /// One static scope object whose Dispose does nothing is returned for every scope.
    /// </summary>
    IDisposable ILogger.BeginScope<TState>(TState state) => _scope;

    /// <summary>
    /// If the resulting level is above Critical, for example int.MaxValue, no entry passes.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => logLevel >= _level;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        if (IsEnabled(logLevel))
            Trace.WriteLine(formatter(state, exception) ?? "", $"[{LogLevelChar(logLevel)}] {_category}");
    }

    /// <summary>
    /// Critical and None have no letter of their own and show as '#'.
    /// </summary>
    private static char LogLevelChar(LogLevel level) => level switch
    {
        LogLevel.Debug => 'D',
        LogLevel.Information => 'I',
        LogLevel.Warning => 'W',
        LogLevel.Error => 'E',
        LogLevel.Trace => 'T',
        _ => '#',
    };
}
