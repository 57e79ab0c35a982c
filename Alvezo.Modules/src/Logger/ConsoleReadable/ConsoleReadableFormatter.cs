/*
 * Console log formatter registered under the name "readable" that writes each entry as one
 * coloured line: timestamp, then optional process id, then optional short category, then the
 * message. The colour is chosen from the log level, and information entries can alternate between
 * two colours through a static counter. That counter is shared by all instances and threads. ANSI
 * codes go straight into the TextWriter, and each line ends with the default-foreground reset.
 */
namespace Alvezo.Modules.Logger.ConsoleReadable;

using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging.Console;
using Microsoft.Extensions.Options;
using DebugView;

internal class ConsoleReadableFormatter : ConsoleFormatter
{
    public const string FormatterName = "readable";
    /// <summary>
    /// Incremented with Interlocked so concurrent writers each get a distinct count; only its
    /// lowest bit matters.
    /// </summary>
    private static int _infoOutputAlternate = 0;

    private readonly IOptions<ConsoleReadableLoggerOptions> _consoleLoggerOptions;

    public ConsoleReadableFormatter(IOptions<ConsoleReadableLoggerOptions> consoleLoggerOptions) :
        base(FormatterName)
    {
        _consoleLoggerOptions = consoleLoggerOptions;
    }

    public override void Write<TState>(
        in LogEntry<TState> logEntry,
        IExternalScopeProvider? scopeProvider,
        TextWriter textWriter)
    {
        ConsoleReadableLoggerOptions opts = _consoleLoggerOptions.Value;

        // ------------------ Header -------------------------------

        string message = logEntry.Formatter?.Invoke(logEntry.State, logEntry.Exception) ?? string.Empty;

        // Timestamp
        string timestamp = DateTimeOffset.Now.ToString(_consoleLoggerOptions.Value.TimeFormat);

        // Information colour: an odd count gives Cyan; an even count gives Cyan if alternation is
        // off, otherwise Blue. With alternation on, counts 1, 2, 3 give Cyan, Blue, Cyan. The
        // counter advances even when alternation is off.
        bool useAlternateColor = _consoleLoggerOptions.Value.AlternateColorForInformationOutput;
        // Debug, Trace and other levels get (ConsoleColor)(-1), which GetForegroundAnsiCode maps
        // to the default reset, so they print uncoloured.
        var useDefaultColorForInformation = !useAlternateColor;

        // Set color
        ConsoleColor color = logEntry.LogLevel switch
        {
            LogLevel.Critical => ConsoleColor.Red,
            LogLevel.Error => ConsoleColor.Red,
            LogLevel.Warning => ConsoleColor.Yellow,
            LogLevel.Information =>
                (Interlocked.Increment(ref _infoOutputAlternate) & 1) > 0
                    ? ConsoleColor.Cyan
                    : useDefaultColorForInformation
                        ? ConsoleColor.Cyan
                        : ConsoleColor.Blue,
            _ => (ConsoleColor)(-1),
        };

        // Write header
        string tag = string.Empty;

        // Process id
        if (opts.WithProcessId) tag += $"{Environment.ProcessId,5}" + " ";

        // log category 
        string category = logEntry.Category.Split(".").Last();
        // The category was already cut to its last dot segment, e.g. "Alvezo.Modules.Startup"
        // becomes "Startup".
        if (opts.WithCategory)
        {
            // A positive width makes every category exactly that wide. With width 6, "Controller"
            // becomes "Contr+" and "Foo" becomes "Foo   "; zero or a negative width leaves the
            // name as it is.
            var maxWith = opts.FixedCategoryLength;
            if (maxWith > 0)
            {
                if (category.Length > maxWith) category = category[..(maxWith - 1)] + "+";
                else if (category.Length <= maxWith) category = category.PadRight(maxWith);
            }

            tag += category + " ";
        }

        // The colour is written before the text and reset after it, so a multi-line message is
        // coloured throughout.
        textWriter.Write(AnsiEscapeCodes.GetForegroundAnsiCode(color));
        textWriter.Write(timestamp + " " + tag + message);
        textWriter.WriteLine(AnsiEscapeCodes.DefaultForegroundColor);
    }
}
