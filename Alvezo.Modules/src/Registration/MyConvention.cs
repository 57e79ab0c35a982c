/*
 * A controller convention that marks each controller it is applied to with the one API version
 * given at construction, and always reports success.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Versioning.Conventions;

namespace Alvezo.Modules.Registration;

internal class MyConvention : IControllerConvention
{
    private readonly ApiVersion _version;

    public MyConvention(ApiVersion version)
    {
        _version = version;
    }

    public bool Apply(IControllerConventionBuilder controller, ControllerModel controllerModel)
    {
        controller.HasApiVersion(_version);
        return true;
    }
}
