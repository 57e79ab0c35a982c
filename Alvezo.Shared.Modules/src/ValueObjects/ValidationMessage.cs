/*
 * Immutable value holding a validation message's text, whether it is an error, and whether it asks
 * to terminate the application, which defaults to false.
 */
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Shared.Modules.ValueObjects;

public class ValidationMessage : IValidationMessage
{
    public string Message { get; }
    public bool IsError { get; }
    public bool TerminateApplication { get; }
    public ValidationMessage(string message, bool isError, bool terminateApplication = false)
    {
        Message = message;
        IsError = isError;
        TerminateApplication = terminateApplication;
    }
    


}
