/*
 * Exposes two hub-related HTTP endpoints for a service: one reports the hub's external URI, and
 * the other tells a caller whether their permission profile grants access to this service. The URI
 * endpoint checks configuration first, then connectivity, then a system setting, and maps each
 * failure to its own status code. The access endpoint loads the caller's profile and grants access
 * in a fixed order: HasAll profiles first, then every caller when no access permission is
 * configured, then callers holding that permission. Both endpoints catch all exceptions and answer
 * 500.
 */
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Controllers;

/// <summary>
/// Authorization applies to every action by default. GetHubHostUri opts out with AllowAnonymous,
/// while ValidateAccess requires an authenticated caller.
/// </summary>
[ApiController]
[Authorize]
[Route("api/{version:apiVersion}/[controller]")]
public class HubHostController(
    GHubServiceRegistrationOptions registrationOptions,
    GHubServiceConfig serviceConfig,
    ICallerPermissionProfileService permissionProfileService,
    IHubConnection hubConnection,
    ILogger<HubHostController> logger)
    : ControllerBase
{
    private readonly GHubServiceRegistrationOptions _registrationOptions = 
        registrationOptions ?? throw new ArgumentNullException(nameof(registrationOptions));
    
    private readonly GHubServiceConfig _serviceConfig = 
        serviceConfig ?? throw new ArgumentNullException(nameof(serviceConfig));
    
    private readonly ICallerPermissionProfileService _permissionProfileService = 
        permissionProfileService ?? throw new ArgumentNullException(nameof(permissionProfileService));
    
    private readonly IHubConnection _hubConnection = 
        hubConnection ?? throw new ArgumentNullException(nameof(hubConnection));
    
    private readonly ILogger<HubHostController> _logger = 
        logger ?? throw new ArgumentNullException(nameof(logger));

    /// <summary>
    /// Get the URI of the Alvezo Hub host
    /// </summary>
    /// <returns>The host URI if configured</returns>
    [HttpGet("uri")]
    [AllowAnonymous]
    public async Task<ActionResult<string>> GetHubHostUri()
    {
        try
        {
            // Standalone mode or a missing host is answered with 404 before the connection is
            // touched, so an unconfigured service makes no hub call here.
            if (_registrationOptions.NoHub || string.IsNullOrEmpty(_registrationOptions.GHubHost))
            {
                _logger.LogInformation("Service is running in standalone mode or GHubHost is not configured");
                return NotFound("Alvezo Hub host is not configured");
            }

            // A configured but disconnected hub gives 503 instead of 404, which keeps it distinct
            // from the unconfigured case.
            if (!_hubConnection.IsConnected())
            {
                _logger.LogWarning("Hub is configured but not connected");
                return StatusCode(StatusCodes.Status503ServiceUnavailable, 
                    "Alvezo Hub is not connected");
            }

            // Load AlvezoHubExternalAddress setting
            var settingResult = await _hubConnection.GetSystemSettingAsync("AlvezoHubExternalAddress");
            
            if (settingResult != null && !string.IsNullOrEmpty(settingResult.Value))
            {
                var externalAddress = $"https://{settingResult.Value}:15003";
                return Ok(externalAddress);
            }
            
            _logger.LogInformation("AlvezoHubExternalAddress system setting is not configured or could not be read");
            return StatusCode(StatusCodes.Status503ServiceUnavailable, 
                "Alvezo Hub external address is not configured");
        }
        catch (Exception ex)
        {
            // Any exception, including one from GetSystemSettingAsync, is logged and turned into a
            // 500 with a plain-text message.
            _logger.LogError(ex, "Error retrieving GHub host URI");
            return StatusCode(StatusCodes.Status500InternalServerError, 
                "Error retrieving Alvezo Hub host URI");
        }
    }

    /// <summary>
    /// Validates if the caller has access to this service based on their permission profile.
    /// This is the single, unified method for service registration clients to check access.
    /// Works for both users and service accounts.
    /// </summary>
    /// <returns>
    /// - 200 OK if access is granted
    /// - 401 Unauthorized if not authenticated
    /// - 403 Forbidden if authenticated but lacks required permissions
    /// </returns>
    [HttpGet("ValidateAccess")]
    public async Task<IActionResult> ValidateAccess()
    {
        try
        {
            var profile = await _permissionProfileService.GetCallerPermissionProfileAsync(Request);
            
            // A null profile is answered as a server error (500) with hasAccess false, not as a
            // denial.
            if (profile == null)
            {
                _logger.LogError("Failed to retrieve permission profile for authenticated user");
                return StatusCode(StatusCodes.Status500InternalServerError, 
                    new { hasAccess = false, reason = "Failed to retrieve permission profile" });
            }

            // Service-to-service calls detected - grant access
            if (profile.HasAll)
            {
                // HasAll is checked before the configured permission, so such callers are admitted
                // even when an access permission is set.
                _logger.LogDebug("Service-to-service call detected - access granted");
                return Ok(new { hasAccess = true, reason = "Service account" });
            }

            // If no access permission is configured, everyone has access
            if (!_serviceConfig.AccessPermission.HasValue)
            {
                _logger.LogDebug("No access permission configured - access granted for authenticated user");
                return Ok(new { hasAccess = true, reason = "No access permission required" });
            }

            // Check if the profile has the required permission
            if (profile.Permissions.Contains(_serviceConfig.AccessPermission.Value))
            {
                // Reached only when AccessPermission has a value, so reading .Value here cannot
                // throw.
                _logger.LogDebug("User has required access permission {PermissionId}", 
                    _serviceConfig.AccessPermission.Value);
                return Ok(new { hasAccess = true, reason = "Has required permission" });
            }

            _logger.LogWarning("User does not have required access permission {PermissionId}", 
                _serviceConfig.AccessPermission.Value);
            // Denial returns Forbid() with no hasAccess body, unlike the other outcomes; the
            // response it produces depends on the configured authentication scheme.
            return Forbid();
        }
        catch (Exception ex)
        {
            // An exception while loading or checking the profile ends as 500 with hasAccess false,
            // so an error never reads as a grant.
            _logger.LogError(ex, "Error checking user access");
            return StatusCode(StatusCodes.Status500InternalServerError, 
                new { hasAccess = false, reason = "Error checking access" });
        }
    }
}
