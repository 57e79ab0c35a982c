/*
 * Returns a logger for the given category that writes to the console, or to the debug output when
 * debugOutput is true.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.Helper;

internal class OutputLogger
{
    public static ILogger GetLogger(string category = "", bool debugOutput = false)
    {
        if (!debugOutput)
        {
            using var consoleFactory = LoggerFactory.Create(b => b.AddConsole());
            
            return consoleFactory.CreateLogger( category);
        }
        using var debugFactory = LoggerFactory.Create(b => b.AddDebug());
        return debugFactory.CreateLogger(category);
    }
}
