/*
 * Adds error responses to each endpoint's generated OpenAPI description: a 401 entry when the
 * controller class carries an authorize attribute, and a 403 entry when the action method itself
 * does.
 */
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Alvezo.Modules.Feature.Authentication;

public class AuthResponsesOperationFilter : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var hasAuthorize = context.MethodInfo.DeclaringType?.GetCustomAttributes(true)
            .OfType<AuthorizeAttribute>().Any() ?? false;
        if (hasAuthorize)
        {
            operation.Responses.Add("401", new OpenApiResponse() { Description = "Unauthorized" });
        }
        // Unlike the check above, this reads only the method's own attributes, so a class-level
        // attribute alone yields 401 but not 403.
        var hasForbidden = context.MethodInfo?.GetCustomAttributes(true).OfType<AuthorizeAttribute>().Any() ?? false;
        if (hasForbidden)
        {
            operation.Responses.Add("403", new OpenApiResponse { Description = "Forbidden" });
        }
    }
}
