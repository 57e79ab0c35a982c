using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules.Registration;

/// <summary>
///     Modules having this interface are only allowed to use service registration
/// </summary>
public interface IModuleServiceRegistration
{
    /// <summary>
    /// Called with the registration object so the module can register its services.
    /// </summary>
    void RegisterServices(IServiceRegistration serviceRegistration);
}
