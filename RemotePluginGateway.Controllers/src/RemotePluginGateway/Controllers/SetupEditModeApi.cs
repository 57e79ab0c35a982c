/*
 * Controller implementation that reports and changes whether this gateway holds the setup lock,
 * which is edit mode, by delegating to ISetupLockService.
 */
using GHub.Identity.Api.Filters;
using Alvezo.Apis.RemotePluginManagement;
using Microsoft.AspNetCore.Http;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

/// <summary>
/// api to control edit mode state of remote gateway
/// </summary>
/// <see cref="RemotePluginGateway.API.Service.ISetupLockService"/>
[AuthorizePermission("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e")]
public class SetupEditModeApi(
    ISetupLockService setupLockService,
    IHttpContextAccessor contextAccessor
    ) : ISetupEditModeController
{
    private readonly ISetupLockService _setupLockService = setupLockService;
    private readonly IHttpContextAccessor _contextAccessor = contextAccessor;

    /// <inheritdoc />
    public Task<HasEditModeAccessResult> HasEditModeAccessAsync(CancellationToken cancellationToken)
    {
        // Always returns an OK result; the boolean carries whether this gateway holds the lock.
        return Task.FromResult(HasEditModeAccessResult.OK(_setupLockService.IsSetupLockedByUs));
    }

    /// <inheritdoc />
    public async Task<RequestEditModeChangeResult> RequestEditModeChangeAsync(bool active, CancellationToken cancellationToken)
    {
        bool success;

        // Turning edit mode on takes the lock under the name RemoteGateway with the request's host
        // name. This needs a current HTTP request, because HttpContext is dereferenced without a
        // null check.
        if (active)
            success = await _setupLockService.EnsureLockedAsync("RemoteGateway", _contextAccessor.HttpContext!.Request.Host.Host);
        else
            success = await _setupLockService.TryUnlockAsync();

        // A failed lock or unlock is reported as SetupIsInUse with an error body; success is
        // reported as Updated.
        return success ? RequestEditModeChangeResult.Updated
                       : RequestEditModeChangeResult.SetupIsInUse(ErrorStatusDto.SetupIsInUse.ToErrorResponse());
    }
}
