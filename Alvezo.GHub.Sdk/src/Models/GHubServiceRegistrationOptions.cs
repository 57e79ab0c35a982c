namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// A service's hub registration as kept in secure storage: its ID, the hub's address and its service token.
/// </summary>
public class GHubServiceRegistrationOptions
{
    public Guid Id { get; set; }
    public string GHubHost { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public bool NoHub { get; set; }
}
