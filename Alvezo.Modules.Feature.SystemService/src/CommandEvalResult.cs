/*
 * Carries the flags produced by evaluating the service command words.
 */
namespace Alvezo.Modules.Feature.SystemService;

internal struct CommandEvalResult
{
    public bool ErrorOccured { get; set; }
    public bool LeaveProcess { get; set; }
}
