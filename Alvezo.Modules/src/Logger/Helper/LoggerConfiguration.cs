/*
 * Binds three configuration sections to their options types and then registers logging. A console
 * logger is added that uses the readable formatter by name, and the DebugView provider is added as
 * one more ILoggerProvider. RegisterLogger must run for the options to be filled;
 * ConfigureDefaultLogger only registers the loggers.
 */
using Alvezo.Modules.Logger.DebugView;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Logger.Helper;

public class DefaultLoggerRegistration
{
    public static void RegisterLogger(IConfiguration config, IServiceCollection services)
    {
        services.Configure<DebugViewOutputLoggerOptions>(config.GetSection(DebugViewOutputLoggerOptions.RootKey));
        services.Configure<ConsoleReadableLoggerOptions>(config.GetSection(ConsoleReadableLoggerOptions.RootKey));
        services.Configure<LogLevelDefault>(config.GetSection(LogLevelDefault.RootKey));
        DefaultLoggerConfiguration.ConfigureDefaultLogger(services);
    }

}

public class DefaultLoggerConfiguration
{
    public static void ConfigureDefaultLogger(IServiceCollection services)
    {
        services.AddLogging(ConfigureConsoleLogger);
        // TryAddEnumerable skips this descriptor if the same provider implementation is already
        // registered, so calling this twice does not duplicate output.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, DebugViewOutputLoggerProvider>());
    }

    public static void ConfigureConsoleLogger(ILoggingBuilder l)
    {
        l.AddConsoleFormatter<ConsoleReadable.ConsoleReadableFormatter, DebugView.ConsoleReadableLoggerOptions>();
        // The formatter registered on the line above is picked only through this name; the two
        // calls must stay in step.
        l.AddConsole(c => c.FormatterName = ConsoleReadable.ConsoleReadableFormatter.FormatterName);
    }
}
