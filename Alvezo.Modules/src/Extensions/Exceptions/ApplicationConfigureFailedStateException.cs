/*
 * Application-level state error whose inner exception is an AggregateException collecting the
 * failures of register or configure callbacks.
 */
namespace Alvezo.Modules.Extensions.Exceptions;

public class ApplicationConfigureFailedStateException : ApplicationStateException
{
    public ApplicationConfigureFailedStateException(System.AggregateException exceptions)
        : base("One or more register- or configure-services callbacks in Application scope threw an exception",
            exceptions)
    {
    }
}
