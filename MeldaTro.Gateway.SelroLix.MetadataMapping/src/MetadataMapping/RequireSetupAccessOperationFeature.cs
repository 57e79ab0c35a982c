/*
 * Acts as an MVC action filter that operations add to themselves through PopulateContext. Before
 * the action runs, OnActionExecuting resolves ISetupLockService from the request's services. When
 * IsSetupLockedByUs is false, it sets a JSON ErrorResponse with status 503, and setting Result
 * there stops the action from running.
 */
using Alvezo.Apis.SelrolixActionMapping;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using RemotePluginGateway.API.Service;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping;

internal class RequireSetupAccessOperationFeature : IRequireSetupAccessOperationFeature
{
    public void PopulateContext(ref OperationFeatureContext context)
    {
        context.AddActionFilter(this);
    }

    public void OnActionExecuting(ActionExecutingContext context)
    {
        var setupLockService = context.HttpContext.RequestServices.GetRequiredService<ISetupLockService>();
        if (!setupLockService.IsSetupLockedByUs)
        {
            context.Result = new JsonResult(new ErrorResponse())
            {
                StatusCode = StatusCodes.Status503ServiceUnavailable
            };
        }
    }

    public void OnActionExecuted(ActionExecutedContext context)
    {
        // Nothing to do
    }
}
