/*
 * An MVC filter attribute that runs once for the action and once for its result. On each run it
 * builds a fresh OperationFeatureContext, resolves every configured feature type from the
 * request's services and lets each feature fill that context in declaration order. It then hands
 * the rest of the filter pipeline to the context.
 */
namespace Alvezo.Shared.Modules.MicroUi.Attributes
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Filters;
    using Microsoft.Extensions.DependencyInjection;
    public sealed class OperationFeatureAttribute : ActionFilterAttribute
    {
        public OperationFeatureAttribute(params Type[] featureTypes)
        {
            // The check runs when the attribute is constructed, so a bad type fails there and not
            // on a request; for example, passing typeof(string) yields a message listing
            // System.String.
            var invalidTypes = featureTypes.Where(e => !e.IsAssignableTo(typeof(IOperationFeature))).ToArray();
            if (invalidTypes.Any())
            {
                throw new ArgumentException("One or more feature types are not an IOperationFeature: \n\t" + string.Join("\n\t", invalidTypes.Select(e => e.FullName)), nameof(featureTypes));
            }

            FeatureTypes = featureTypes;
        }

        public Type[] FeatureTypes { get; }

        private void PopulateContext(ref OperationFeatureContext context, IServiceProvider services)
        {
            // GetRequiredService throws if a feature type is not registered. All features write
            // into the same context by reference, in constructor order.
            foreach (IOperationFeature feature in this.FeatureTypes.Select(t => (IOperationFeature)services.GetRequiredService(t)))
            {
                feature.PopulateContext(ref context);
            }
        }

        public override Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            OperationFeatureContext featureContext = new();
            this.PopulateContext(ref featureContext, context.HttpContext.RequestServices);

            return featureContext.ExecuteActionFiltersAsync(context, next);
        }

        public override Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
        {
            // This is a new context, so nothing that features populated during action execution
            // carries over to the result phase.
            OperationFeatureContext featureContext = new();
            this.PopulateContext(ref featureContext, context.HttpContext.RequestServices);

            return featureContext.ExecuteResultFiltersAsync(context, next);
        }
    }
}
