using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace GHub.Identity.Api.Filters;

/// <summary>
/// How a permission is offered on the hub.
/// </summary>
public enum PermissionType
{
    Denied,
    Api,
    Administrate,
}

/// <summary>
/// Permission ids of the hub's own system permissions.
/// </summary>
public static class Permissions
{
    public static class System
    {
        public const string RemotePlugin = "5b1f3c7a-2d4e-4a8b-9c6d-0e1f2a3b4c5d";
    }
}

/// <summary>
/// Lets a controller's actions run only for callers whose hub permission profile holds the
/// permission (or all permissions, as service accounts do), unless the registered
/// IPermissionCheckPolicy bypasses permission checks. Actions marked AllowAnonymous are not checked.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class AuthorizePermissionAttribute(string permissionId, PermissionType type = PermissionType.Denied) : Attribute, IAsyncAuthorizationFilter
{
    public Guid PermissionId { get; } = Guid.Parse(permissionId);
    public PermissionType Type { get; } = type;

    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        if (context.ActionDescriptor.EndpointMetadata.OfType<IAllowAnonymous>().Any())
            return;

        var services = context.HttpContext.RequestServices;
        var policy = services.GetService<IPermissionCheckPolicy>();
        if (policy != null && await policy.ShouldBypassPermissionChecksAsync())
            return;

        var profileService = services.GetService<ICallerPermissionProfileService>();
        var profile = profileService == null
            ? PermissionProfile.EmptyPermissionProfile()
            : await profileService.GetCallerPermissionProfileAsync(context.HttpContext.Request);
        if (!profile.HasAll && !profile.Permissions.Contains(PermissionId))
            context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
    }
}
