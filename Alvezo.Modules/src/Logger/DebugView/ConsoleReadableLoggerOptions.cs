/*
 * Holds the options for the readable console formatter, bound from the "Logging:Console" section,
 * and a separate default log level bound from "Logging:LogLevel". Both use a sentinel level to
 * mean "not configured". GetResultingLogLevel combines a default level and a logger-specific level
 * into the level that actually applies.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;
using System.Text.Json.Serialization;

namespace Alvezo.Modules.Logger.DebugView;

public class ConsoleReadableLoggerOptions : ConsoleFormatterOptions, IOutputOptions
{
    /// <summary>
    /// TimeFormat is only another name for the base TimestampFormat, so both always hold the same
    /// value.
    /// </summary>
    public string TimeFormat {get => TimestampFormat;  set => TimestampFormat = value;}
    [JsonIgnore]
    public LogLevel DefaultLogLevel => Default;

    /// <summary>
    /// Starts at the sentinel, which is int.MaxValue and no real LogLevel member, so an unset value
    /// can be told apart from every configured level.
    /// </summary>
    public LogLevel Default {get; set;} = LogLevelDefault.LogLevelUninitialized;
    public bool WithCategory { get; set; } = true;
    public int FixedCategoryLength { get; set; } = 16;
    public bool WithProcessId { get; set; } = true;
    public bool AlternateColorForInformationOutput {get; set;} = false;

    public ConsoleReadableLoggerOptions()
    {
        TimestampFormat = "hh:mm:ss,fff";
    }

    [JsonIgnore]
    public static readonly string RootKey = "Logging:Console";
}

public class LogLevelDefault
{
    
    [JsonIgnore]
    public const LogLevel LogLevelUninitialized = (LogLevel)int.MaxValue;
    public bool IsUninitialized() => Default == LogLevelUninitialized;

    public static LogLevel GetResultingLogLevel(Microsoft.Extensions.Logging.LogLevel defaultLogLevel, Microsoft.Extensions.Logging.LogLevel loggerLogLevel)
    { 
        // Worked cases: (sentinel, sentinel) gives Information; (Warning, sentinel) gives Warning;
        // (Warning, Debug) gives Debug, because a set logger level always wins over the default.
        if (defaultLogLevel == LogLevelDefault.LogLevelUninitialized && loggerLogLevel == LogLevelDefault.LogLevelUninitialized)
            return LogLevel.Information;

        if (loggerLogLevel != LogLevelDefault.LogLevelUninitialized) // overriden
            return loggerLogLevel;

        return defaultLogLevel;
    }

    public LogLevel Default {get; set;} = LogLevelUninitialized;

    [JsonIgnore]
    public static readonly string RootKey = "Logging:LogLevel";
}
