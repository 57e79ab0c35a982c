/*
 * Carries the outcome of creating a profile, with its token, API used or error message.
 */
namespace MeldaTro.Lib.Onvif;

public class ProfileCreationResult
{
    public bool Success { get; set; }
    public string? ProfileToken { get; set; }
    public string? ApiUsed { get; set; }
    public string? ErrorMessage { get; set; }
}
