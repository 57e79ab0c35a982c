/*
 * Scope object whose Dispose does nothing; one shared instance serves every scope.
 */
namespace Alvezo.Modules.Logger.DebugView;
using System;

public class DebugViewOutputLoggerScope : IDisposable
{
    public void Dispose()
    {
    }
}
