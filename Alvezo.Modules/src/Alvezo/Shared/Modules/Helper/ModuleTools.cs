/*
 * Runs a delegate and swallows any exception it throws, so the caller always continues.
 */
namespace Alvezo.Shared.Modules.Helper;

using System;

public class ModuleTools
{ 
    public static void SuppressExceptions(Action call)
    {
        try
        {
            call();
        }
        // ReSharper disable once EmptyGeneralCatchClause
        catch
        {
        }
    }
}
