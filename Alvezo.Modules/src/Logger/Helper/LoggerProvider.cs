/*
 * Generic provider that builds one TLogger per category through ActivatorUtilities, passing the
 * category name and the options object. When the configured DefaultLogLevel is None, it hands out
 * a single shared NullOutputLogger instead. The sentinel "uninitialized" level is not None, so it
 * still yields real loggers.
 */
using Alvezo.Modules.Logger.DebugView;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;

namespace Alvezo.Modules.Logger.Helper;

public class LoggerProvider<TLogger, TOptions> : ILoggerProvider 
    where TLogger : ILogger
    where TOptions : class, IOutputOptions
{
    private readonly IServiceProvider _provider;
    private readonly LogLevel _defaultLogLevel;
    private readonly IOptions<TOptions> _loggerOptions;
    private ILogger? _nullLogger = null;

    public LoggerProvider(IServiceProvider provider, IOptions<TOptions> loggerOptions)
    {
        _provider = provider;
        // The default level is read once here, so the choice made in CreateLogger never changes
        // for this provider's lifetime.
        _defaultLogLevel = loggerOptions.Value.DefaultLogLevel;
        _loggerOptions = loggerOptions;
    }

    public ILogger CreateLogger(string categoryName)
    {
        if (_defaultLogLevel != LogLevel.None)
            return ActivatorUtilities.CreateInstance<TLogger>(_provider, categoryName, _loggerOptions);

        // The null logger is built for the first category requested and then returned for every
        // later category.
        if (_nullLogger == null)
        {
            _nullLogger = ActivatorUtilities.CreateInstance<NullOutputLogger>(_provider, categoryName);
        }
        if (_nullLogger == null)
            throw new ArgumentNullException("Null logger not created for logger type: " + typeof(TLogger).Name + " ");
        return _nullLogger;
    }

    /// <summary>
    /// Nothing is tracked, so there is nothing to release.
    /// </summary>
    public void Dispose()
    {
    }
}
