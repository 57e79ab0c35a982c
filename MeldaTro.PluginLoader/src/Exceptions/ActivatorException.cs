/*
 * Exception type carrying only a message, sealed against further subclassing.
 */
using System;

namespace MeldaTro.PluginLoader.Exceptions;

public sealed class ActivatorException : Exception
{
    public ActivatorException(string msg) : base(msg)
    {

    }
}
