namespace Alvezo.GHub.Sdk.Models;

/// <summary>
/// User credentials sent as form data to the hub's OAuth token endpoint.
/// </summary>
public class TokenRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
}

/// <summary>
/// The hub's OAuth token answer (field names as on the wire).
/// </summary>
public class TokenResponse
{
    [System.Text.Json.Serialization.JsonRequired]
    public string access_token { get; set; } = string.Empty;
    public int expires_in { get; set; }
    public string refresh_token { get; set; } = string.Empty;
    public int refresh_token_expires_in { get; set; }
    public string token_type { get; set; } = string.Empty;
}

/// <summary>
/// The hub's error answer.
/// </summary>
public class ErrorResponse
{
    [System.Text.Json.Serialization.JsonRequired]
    public string ErrorMessage { get; set; } = string.Empty;
}

/// <summary>
/// The permissions a caller holds; HasAll marks service accounts, which may do everything.
/// </summary>
public class PermissionProfile
{
    public bool HasAll { get; set; }
    public List<Guid> Permissions { get; set; } = [];

    public static PermissionProfile EmptyPermissionProfile() => new();
}
