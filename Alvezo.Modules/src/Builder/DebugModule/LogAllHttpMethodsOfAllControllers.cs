/*
 * Logs at debug level each controller type that MVC's feature providers find, and the public
 * methods on it that carry an HTTP-method attribute. OutputControllersAndHttpMethods fills a
 * ControllerFeature from the part manager, then passes each controller to
 * OutputAllMethodsWithHttpMethodAttribute for reflection. All work runs synchronously and the
 * returned task is already complete.
 */
using System.Reflection;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Builder.DebugModule;

public class LogAllHttpMethodsOfAllControllers
{
    private readonly ApplicationPartManager _partManager;
    private readonly ILogger<LogAllHttpMethodsOfAllControllers> _logger;

    public LogAllHttpMethodsOfAllControllers(ILogger<LogAllHttpMethodsOfAllControllers> logger,
        ApplicationPartManager manager)
    {
        _partManager = manager;
        _logger = logger;
    }

    public Task OutputControllersAndHttpMethods()
    {
        var applicationParts = _partManager.ApplicationParts.Select(x => x.Name);

        var controllerFeature = new ControllerFeature();
        // Controllers stays empty unless a registered feature provider fills it, and then nothing
        // is logged.
        _partManager.PopulateFeature(controllerFeature);

        var controllers = controllerFeature.Controllers;

        foreach (var controller in controllers)
        {
            _logger.LogDebug("\r\n");
            _logger.LogDebug("Controller found: {controller} in nmspc {nmspc}", controller, controller.Namespace);
            OutputAllMethodsWithHttpMethodAttribute(controller);
        }

        return Task.CompletedTask;
    }

    private void OutputAllMethodsWithHttpMethodAttribute(TypeInfo controller)
    {
        // A null FullName becomes an empty name, the lookup returns null and the controller's
        // methods are skipped.
        var cls = controller.Assembly.GetType(controller.FullName ?? string.Empty);

        if (cls != null)
        {
            // Public methods, inherited ones included, match when an attribute declared directly
            // on them derives from HttpMethodAttribute, as HttpGet and HttpPost do.
            var methods = cls.GetMethods().Where(m =>
                Attribute.GetCustomAttributes(m, false).Any(a => (a as HttpMethodAttribute) != null));

            foreach (var method in methods) _logger.LogDebug(" Method: {controller} - {method.Name}", controller, method.Name);
        }
    }
}
