/*
 * Obsolete registration contract whose RegisterServices method returns a Task rather than void.
 */
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules.Registration;

[Obsolete("Use synchronous registration instead")]
public interface IModuleServiceRegistrationAsync
{
    Task RegisterServices(IServiceRegistration serviceRegistration);
}
