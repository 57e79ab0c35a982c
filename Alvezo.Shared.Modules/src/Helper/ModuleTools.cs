using System;


namespace Alvezo.Shared.Modules.Helper;

public class ModuleTools
{
    /// <summary>
    /// Executes the action and suppresses exceptions that may occur
    /// </summary>
    /// <param name="call">The action to execute</param>
    public static void SuppressExceptions(Action call)
    {
        // Every exception is swallowed, including the one thrown for a null call, and nothing is
        // logged.
        try
        {
            call.Invoke();
        }
        catch
        {
        }
    }
}
