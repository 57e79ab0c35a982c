/*
 * Reports that the given module type was not found; it carries no inner exception.
 */
namespace Alvezo.Modules.Extensions.Exceptions;
using System;

public class ModuleNotFoundStateException : ApplicationStateException
{
    public ModuleNotFoundStateException(Type moduleType) : base($"The module {moduleType} was not found")
    {
    }
}
