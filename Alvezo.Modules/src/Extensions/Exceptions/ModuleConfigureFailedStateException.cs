/*
 * Raised when a module's service registration or configuration callbacks fail; it keeps the
 * original error as the inner exception and names the module type in the message.
 */
namespace Alvezo.Modules.Extensions.Exceptions;

using System;

public class ModuleConfigureFailedStateException : ApplicationStateException
{
    public ModuleConfigureFailedStateException(Type moduleType, Exception error) : base(
        $"One or more service registration- or configuration-callbacks of module {moduleType} threw an exception",
        error)
    {
    }
}
