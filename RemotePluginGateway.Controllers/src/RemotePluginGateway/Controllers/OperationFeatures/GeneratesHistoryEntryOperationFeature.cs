/*
 * Result filter that records a history entry, named by the controller and action route values,
 * after an endpoint's result has been executed successfully.
 */
using Alvezo.Apis.RemotePluginManagement;
using Alvezo.Shared.Modules.MicroUi;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.History;

namespace RemotePluginGateway.Controllers.OperationFeatures;

internal class GeneratesHistoryEntryOperationFeature : IGeneratesHistoryEntryOperationFeature
{
    public void PopulateContext(ref OperationFeatureContext context) => context.AddResultFilter(this, int.MaxValue);

    public void OnResultExecuting(ResultExecutingContext context) { }

    public void OnResultExecuted(ResultExecutedContext context)
    {
        // Only 2xx responses are recorded; for example, a 204 adds an entry while a 409 or 503
        // does not.
        if (context.HttpContext.Response.StatusCode < 200 || context.HttpContext.Response.StatusCode > 299)
            return;

        // Missing route values become placeholder names instead of causing a failure.
        var controller = context.RouteData.Values["controller"]?.ToString() ?? "UNKNOWN CONTROLLER";
        var action = context.RouteData.Values["action"]?.ToString() ?? "UNKNOWN ACTION";

        // Resolved from the request scope; GetRequiredService throws if IHistoryService is not
        // registered.
        var svc = context.HttpContext.RequestServices.GetRequiredService<IHistoryService>();

        svc.AddEntry(new EndpointHistoryEntry(controller, action));
    }
}
