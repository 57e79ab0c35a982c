/*
 * Exception type for SDK errors, carrying a message and optionally an inner exception.
 */
namespace MeldaTro.Sdk.Exceptions;

public class MeldaTroSdkException : Exception
{
    public MeldaTroSdkException(string message) : base(message)
    {
    }

    public MeldaTroSdkException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
