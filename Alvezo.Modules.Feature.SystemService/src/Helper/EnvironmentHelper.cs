/*
 * Finds the running executable's path for console messages. It tries the process's main module
 * first, then the first command-line argument, and returns a fixed placeholder text when both are
 * empty.
 */
using System.Diagnostics;

namespace Alvezo.Modules.Feature.SystemService.Helper;

internal class EnvironmentHelper
{
    private const string _invalidFileName = "?? INVALID FILE NAME ??";
    
    public static string GetCurrentExecutableBinaryFilename()
    {
        var process = Process.GetCurrentProcess();
        var mainModule = process?.MainModule;
        var filename = mainModule?.FileName ?? string.Empty;
        
        if (string.IsNullOrEmpty(filename))
        {
            var args = Environment.GetCommandLineArgs();
            if(args.Length > 0)
                filename = args[0];
        }

        if (string.IsNullOrEmpty(filename))
            return _invalidFileName;
        
        return filename;
    }
}
