/*
 * Validation result with message text, an error flag and a flag requesting termination.
 */
namespace Alvezo.Shared.Modules.Interfaces
{
    public interface IValidationMessage
    {
        string Message { get; }
        bool IsError { get; }
        bool TerminateApplication { get; }
    }
}
