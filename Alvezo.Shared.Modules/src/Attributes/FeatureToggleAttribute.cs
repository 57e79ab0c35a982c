/*
 * Action filter that puts an action behind a boolean configuration switch and answers 404 when the
 * switch is off.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Shared.Modules.Attributes;

public class FeatureToggleAttribute : ActionFilterAttribute
{
    private readonly string _featureName;

    public FeatureToggleAttribute(string featureName)
    {
        _featureName = featureName;
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        var configuration = context.HttpContext.RequestServices.GetService<IConfiguration>();
        // Reads FeatureToggles:<name>; a missing key yields false, so a feature with no
        // configuration entry counts as disabled.
        var isEnabled = configuration.GetValue<bool>($"FeatureToggles:{_featureName}");

        if (!isEnabled)
        {
            // Setting Result short-circuits the pipeline, so the action body never runs for a
            // disabled feature.
            context.Result = new StatusCodeResult(StatusCodes.Status404NotFound);
        }
        base.OnActionExecuting(context);
    }
}
