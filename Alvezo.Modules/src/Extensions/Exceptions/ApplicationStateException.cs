/*
 * Common base for the application and module state exceptions, taking a message and, optionally,
 * an inner cause.
 */
namespace Alvezo.Modules.Extensions.Exceptions;

using System;

public class ApplicationStateException : Exception
{
    public ApplicationStateException(string message) : base(message)
    {
    }

    public ApplicationStateException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
