using System.Diagnostics;

namespace Alvezo.Modules.ModuleBuilderInternal.Helper;

internal class EnvironmentHelper
{
    private const string _invalidFileName = "?? INVALID FILE NAME ??";

    /// <summary>
    /// Returns the main module path, else the first command-line argument, else a marker string;
    /// never returns null or empty.
    /// </summary>
    public static string GetCurrentExecutableBinaryFilename()
    {
        // on net8, first try .net core api to get the main module file name. 
        string moduleFilename = Process.GetCurrentProcess()?.MainModule?.FileName ?? string.Empty;

        if (string.IsNullOrEmpty(moduleFilename))
        {
            // Fallback to command line approach.
            // No matter what we try, we need to use the first command line argument because
            // more modern .net api do not return it.
            var args = Environment.GetCommandLineArgs();
            // Guards an empty argument array.
            if (args.Length != 0)
                moduleFilename = args[0];
        }

        if (string.IsNullOrEmpty(moduleFilename))
            return _invalidFileName; // This should never happen

        return moduleFilename;
    }
}
