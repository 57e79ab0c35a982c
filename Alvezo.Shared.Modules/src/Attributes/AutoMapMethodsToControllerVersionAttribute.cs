/*
 * Gives controller actions the API versions taken from the ApiVersionRangeAttribute on their
 * controller. The attribute works as an MVC controller-model convention: it reads the controller's
 * version string, turns it into ApiVersion values through ApiHelper, and adds a version-carrying
 * filter to each action that has no versioning attribute of its own. The extension methods
 * register it in one of two ways. One is a global convention that touches only marked controllers.
 * The other is a second convention that flags each controller with a version range and runs the
 * attribute on it. AutoInheritVersionProvider reads the same range lazily for one controller type.
 */
using Alvezo.Modules.Attributes.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace Alvezo.Shared.Modules.Attributes
{
    /// <summary>
    /// <para>
    /// Apply this attribute to mark a controller type as a convention target for
    /// automatically mapping controller method symbols to the current
    /// controller's API version.
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AutoMapMethodsToControllerVersionAttribute : Attribute, IControllerModelConvention
    {
        /// <summary>
        /// Runs for every controller when registered as a global convention, so it acts only on
        /// controllers that carry this attribute themselves or that the register-for-all
        /// convention has flagged in the controller properties.
        /// </summary>
        public void Apply(ControllerModel controller)
        {
            // Only the presence of the Properties key matters here; the value stored under it is
            // never read.
            if (!controller.Attributes.Any(a => a is AutoMapMethodsToControllerVersionAttribute) &&
                !controller.Properties.ContainsKey(typeof(AutoMapMethodsToControllerVersionAttribute)))
                return;

            var controllerType = controller.ControllerType;
            // A controller without a version range, or whose range yields no string, is left
            // unchanged.
            var versionString = this.GetVersionStringFromControllerType(controllerType);
            if (string.IsNullOrEmpty(versionString))
                return;

            // The versions are computed once per controller, and the same array is shared by every
            // filter added below.
            var controllerVersions = ApiHelper.ConvertFromToVersionStringToList(versionString);

            foreach (var action in controller.Actions)
            {
                // An action with any versioning attribute of its own keeps it and gets no
                // inherited filter.
                if (this.HasExplicitVersioning(action))
                    continue;

                // The filter's execution hooks are empty; it exists only to carry the controller's
                // versions as an IApiVersionProvider with the Mapped option.
                action.Filters.Add(new InheritedVersionActionFilter(controllerVersions));
            }
        }

        /// <summary>
        /// Checks the action model's attributes first, then the method's attributes with
        /// inheritance on, so markers on an overridden base declaration also count.
        /// </summary>
        private bool HasExplicitVersioning(ActionModel action)
        {
            var hasVersioning = action.Attributes.Any(a =>
                a is IApiVersionProvider ||
                a is ApiVersionAttribute ||
                a is ApiVersionNeutralAttribute ||
                a is MapToControllerApiVersionRangeAttribute);

            if (hasVersioning)
                return true;

            var methodInfo = action.ActionMethod;
            return methodInfo.GetCustomAttributes(true).Any(a =>
                a is IApiVersionProvider ||
                a is ApiVersionAttribute ||
                a is ApiVersionNeutralAttribute ||
                a is MapToControllerApiVersionRangeAttribute);
        }

        private string GetVersionStringFromControllerType(Type controllerType)
        {
            // Inherit is false, so a range declared only on a base controller class is not found
            // and the method returns null.
            var versionRangeAttribute = controllerType.GetCustomAttribute<ApiVersionRangeAttribute>(false);
            if (versionRangeAttribute == null)
                return null;

            // Reads the attribute's non-public instance string fields and returns the first
            // non-empty one that contains a hyphen. Example: fields holding null, then a value
            // without a hyphen, then one with a hyphen yield the third; if none qualifies, the
            // constructor argument below is used.
            var fields = versionRangeAttribute.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var field in fields)
            {
                if (field.FieldType == typeof(string))
                {
                    var value = field.GetValue(versionRangeAttribute) as string;
                    if (!string.IsNullOrEmpty(value) && value.Contains("-"))
                    {
                        return value;
                    }
                }
            }

            // Fallback is the first constructor argument as written in the attribute usage; the
            // result is null if there are no arguments or the first is not a string.
            var rawAttrs = controllerType.GetCustomAttributesData();
            var attrData = rawAttrs.FirstOrDefault(a => a.AttributeType == typeof(ApiVersionRangeAttribute));

            if (attrData?.ConstructorArguments.Count > 0)
            {
                return attrData.ConstructorArguments[0].Value as string;
            }

            return null;
        }

        /// <summary>
        /// One instance is shared by all actions of one controller; it holds the array passed in
        /// and never changes it.
        /// </summary>
        private class InheritedVersionActionFilter : IActionFilter, IApiVersionProvider
        {
            private readonly ApiVersion[] _versions;

            public InheritedVersionActionFilter(ApiVersion[] versions)
            {
                this._versions = versions;
            }

            public IReadOnlyList<ApiVersion> Versions => this._versions;

            public ApiVersionProviderOptions Options => ApiVersionProviderOptions.Mapped;

            public void OnActionExecuting(ActionExecutingContext context) { }
            public void OnActionExecuted(ActionExecutedContext context) { }
        }
    }

    /// <summary>
    /// Supplies one controller type's range versions as an IApiVersionProvider, computing them on
    /// the first read of Versions.
    /// </summary>
    public class AutoInheritVersionProvider : IApiVersionProvider
    {
        private readonly Type _controllerType;
        private ApiVersion[]? _versions;

        public AutoInheritVersionProvider(Type controllerType)
        {
            _controllerType = controllerType;
        }

        public IReadOnlyList<ApiVersion> Versions
        {
            get
            {
                // An empty result is a non-null empty array, so it is cached as well and the
                // lookup is not repeated.
                if (_versions == null)
                {
                    _versions = GetVersionsFromController();
                }
                return _versions;
            }
        }

        public ApiVersionProviderOptions Options => ApiVersionProviderOptions.Mapped;

        /// <summary>
        /// Unlike the attribute, this reads only the first constructor argument and not private
        /// fields. It returns an empty array when the attribute is absent, has no string argument,
        /// or the string is empty.
        /// </summary>
        private ApiVersion[] GetVersionsFromController()
        {
            // Only attributes declared on the type are read; a range on a base class is ignored.
            var versionRangeAttribute = _controllerType.GetCustomAttributes(typeof(ApiVersionRangeAttribute), false).FirstOrDefault();
            if (versionRangeAttribute == null)
                return Array.Empty<ApiVersion>();

            var rawAttributes = _controllerType.GetCustomAttributesData();
            var attrData = rawAttributes.FirstOrDefault(a => a.AttributeType == typeof(ApiVersionRangeAttribute));

            if (attrData?.ConstructorArguments.Count > 0)
            {
                var versionString = attrData.ConstructorArguments[0].Value as string;
                if (!string.IsNullOrEmpty(versionString))
                {
                    return ApiHelper.ConvertFromToVersionStringToList(versionString);
                }
            }

            return Array.Empty<ApiVersion>();
        }
    }

    /// <summary>
    /// Extension methods to simplify MVC setup.
    /// </summary>
    public static class AutoMapVersioningExtensions
    {
        /// <summary>
        /// Registers the automatic mapping of controller methods to API versions.
        /// </summary>
        /// <param name="builder">The MVC builder.</param>
        /// <returns>The MVC builder.</returns>
        public static IMvcBuilder AddAutoMapControllerVersioning(this IMvcBuilder builder)
        {
            // The global instance runs for every controller but changes only marked or flagged
            // ones, per the check at the start of its Apply.
            builder.Services.Configure<MvcOptions>(
                options => options.Conventions.Add(new AutoMapMethodsToControllerVersionAttribute()));
            return builder;
        }

        public static IMvcBuilder AddAutoMapControllerVersioningToAll(this IMvcBuilder builder)
        {
            // Each controller that declares a version range gets the mapping without being marked.
            builder.Services.Configure<MvcOptions>(
                options => options.Conventions.Add(new ApplyAutoMappingToAllControllers()));
            return builder;
        }

        private class ApplyAutoMappingToAllControllers : IControllerModelConvention
        {
            public void Apply(ControllerModel controller)
            {
                // Looks only at attributes declared directly on the controller type.
                var hasVersionRange = controller.ControllerType.GetCustomAttributes(
                    typeof(ApiVersionRangeAttribute),
                    false).Any();

                // A controller that carries the attribute is skipped here, since MVC already runs
                // that attribute as a convention on it.
                var hasMapAttribute = controller.Attributes.Any(a => a is AutoMapMethodsToControllerVersionAttribute);

                if (hasVersionRange && !hasMapAttribute)
                {
                    // The attribute's own Apply returns early for an unmarked controller unless it
                    // is flagged in controller.Properties, so the flag is set only for this call.
                    var convention = new AutoMapMethodsToControllerVersionAttribute();
                    controller.Properties[typeof(AutoMapMethodsToControllerVersionAttribute)] = convention;
                    convention.Apply(controller);
                    // Removing the flag keeps the temporary marker out of the controller's
                    // properties after the call.
                    controller.Properties.Remove(typeof(AutoMapMethodsToControllerVersionAttribute));
                }
            }
        }
    }
}
