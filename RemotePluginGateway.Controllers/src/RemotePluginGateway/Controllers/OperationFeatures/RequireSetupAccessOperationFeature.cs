/*
 * Action filter that blocks an action unless this gateway currently holds the setup lock.
 */
using System.Net;
using Alvezo.Apis.RemotePluginManagement;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers.OperationFeatures;

internal class RequireSetupAccessOperationFeature : IRequireSetupAccessOperationFeature
{
    /// <summary>
    /// Registered as an action filter with order 0 through the operation feature context.
    /// </summary>
    public void PopulateContext(ref OperationFeatureContext context) => context.AddActionFilter(this, 0);

    public void OnActionExecuting(ActionExecutingContext context)
    {
        var setupLockService = context.HttpContext.RequestServices.GetRequiredService<ISetupLockService>();
        if (!setupLockService.IsSetupLockedByUs)
        {
            // Setting Result short-circuits the action. The status is forced to 503, overriding
            // the 409 Conflict that GetDefaultStatusCode gives for SetupIsInUse.
            context.Result = ErrorStatusDto.SetupIsInUse.ToActionResult(HttpStatusCode.ServiceUnavailable);
            return;
        }
    }

    public void OnActionExecuted(ActionExecutedContext context) { }
}
