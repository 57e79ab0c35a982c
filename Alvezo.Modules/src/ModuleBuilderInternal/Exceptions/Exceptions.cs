/*
 * Exceptions that end module startup early or report bad module state. Both the command-line quit,
 * whose message carries the parse result, and the internal partial-initialization abort derive
 * from TerminateEarlyException. Catching that base type therefore covers both, while
 * ModuleStateException sits apart from them.
 */
using Alvezo.Shared.Modules.Enumerations;
using System.Runtime.CompilerServices;

namespace Alvezo.Modules.ModuleBuilderInternal.Exceptions;

public class TerminateEarlyException : SystemException
{
    public TerminateEarlyException(string reason) : base(reason)
    {
    }
    public TerminateEarlyException(string reason, Exception inner) : base(reason, inner)
    {
    }
}

public class CommandLineQuitImmediatelyException : TerminateEarlyException
{
    public CommandLineQuitImmediatelyException(CommandLineParseResult result) :
        base($"Command line parser requested exit. CommandLineParseResult: {result}")
    {
    }
}

internal class PartialInitializationOnlyAbortException : TerminateEarlyException
{
    public PartialInitializationOnlyAbortException() : base("Partial initialization only")
    {
    }
}

public class ModuleStateException : SystemException
{
    public ModuleStateException() : base()
    {
    }
    public ModuleStateException(string what) : base(what)
    {
    }
}
