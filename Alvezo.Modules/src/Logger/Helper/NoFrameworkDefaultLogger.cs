/*
 * Creates typed loggers from the factory returned by the callback, falling back to the
 * constructor's factory when the callback returns null. The callback is asked on every call, so a
 * user factory that appears later is used from then on.
 */
using Alvezo.Modules.Logger.DebugView;
using Alvezo.Shared.Modules.Ports;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Logger.Helper;


public class NoFrameworkDefaultLogger : IDefaultLogger
{
    private readonly ILoggerFactory _loggerFactory;
    private readonly Func<ILoggerFactory?> _getUserLoggerFactory;

    public NoFrameworkDefaultLogger(ILoggerFactory factory, Func<ILoggerFactory?> getUserLoggerFactory)
    {
        _loggerFactory = factory;
        _getUserLoggerFactory = getUserLoggerFactory;
    }

    public ILogger<T> GetUninitializedFrameworkLogger<T>()
    {
        return (_getUserLoggerFactory() ?? _loggerFactory).CreateLogger<T>();
    }
}
