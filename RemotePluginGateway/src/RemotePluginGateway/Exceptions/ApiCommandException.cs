using PluginLoader;

namespace RemotePluginGateway.Exceptions;

/// <summary>
/// Base class for specifically handled API command exceptions.
/// </summary>
public class ApiCommandException : Exception
{
    public ApiCommandException(string message) : base(message) { }
    public ApiCommandException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>
/// The API command returned a valid status, but one that doesn't fit the context of the operation.
/// </summary>
public sealed class InvalidStatusApiCommandException : ApiCommandException
{
    /// <summary>
    /// Status in the message lets a log show which unexpected status came back.
    /// </summary>
    public InvalidStatusApiCommandException(PluginCommandReturnValue.Types.PluginCommandStatus status) : base(FormatMessage(status)) { }

    public InvalidStatusApiCommandException(PluginCommandReturnValue.Types.PluginCommandStatus status, Exception innerException) : base(FormatMessage(status), innerException) { }

    private static string FormatMessage(PluginCommandReturnValue.Types.PluginCommandStatus status)
    {
        return $"API command returned unexpected status: {status}";
    }
}

/// <summary>
/// The API command returned an invalid value as it's return value.
/// </summary>
public sealed class InvalidReturnValueApiCommandException : ApiCommandException
{
    /// <summary>
    /// The expected return value's name is put in front of the detail message, e.g. "Expected
    /// return value of X was invalid: empty".
    /// </summary>
    public InvalidReturnValueApiCommandException(string expectedReturnValueName, string message) : base(FormatMessage(expectedReturnValueName, message)) { }

    public InvalidReturnValueApiCommandException(string expectedReturnValueName, string message, Exception innerException) : base(FormatMessage(expectedReturnValueName, message), innerException) { }

    private static string FormatMessage(string expectedreturnValueName, string message)
    {
        return $"Expected return value of {expectedreturnValueName} was invalid: {message}";
    }
}
