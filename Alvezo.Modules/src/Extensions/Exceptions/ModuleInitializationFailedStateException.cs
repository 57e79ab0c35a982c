/*
 * Wraps the error from a module's failed initialization and names the module type in the message.
 */
namespace Alvezo.Modules.Extensions.Exceptions;

using System;

public class ModuleInitializationFailedStateException : ApplicationStateException
{
    public ModuleInitializationFailedStateException(Type moduleType, Exception error) : base(
        $"Module {moduleType} could not be initialized", error)
    {
    }
}
