using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.ValueObjects;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Fluent set-up used by modules to register services, configure the host and pipeline, and
/// validate the result before start.
/// </summary>
public interface IModuleInitialization : IModuleInitializationBase
{
    #region Register Services,  ConfigureServices, ConfigureHost

    /// <summary>
    /// Do not overwrite an existing service of the same type.
    /// </summary>
    /// <param name="registration">Synchronous registration action</param>
    /// <returns>Fluent interface</returns>
    IModuleInitialization RegisterServices(Action<IServiceRegistration> registration);

    /// <summary>
    /// Runs once the service provider exists, which makes ApplicationServices and RequestPipeline
    /// available here.
    /// </summary>
    IModuleInitialization ConfigureServices(Action<IServiceConfiguration> configuration);

    /// <summary>
    /// The only place to reach the host builders, because IServiceRegistration marks its builder
    /// properties obsolete as errors.
    /// </summary>
    IModuleInitialization ConfigureHost(Action<IHostConfiguration> configuration);

    /// <summary>
    /// Validate the available services of the appliation.
    /// </summary>
    /// <returns>Fluent interface</returns>
    IModuleInitialization ValidateApplication(Action<IValidateApplicationContext> validate);

    /// <summary>
    /// Set the mode for the final initialization call. In this class, you can prepare various settings
    /// and call specialized overloads of the "InitializeApplication" methods.
    /// </summary>
    /// <param name="mode">new initialization mode</param>
    [Obsolete("SetInitializationMode will be removed in future versions")]
    void SetInitializationMode(ModuleInitializationMode mode, int programExitCode = 0);

    #endregion

    #region Deprecated Start

    /// <summary>
    /// Final initialization of the object. After that, the application itself is initialized and started or an error occurs.
    /// </summary>
    /// <param name="registration">Asynchronous registration action</param>
    /// <returns>Fluent interface</returns>
    [Obsolete("Use RegisterServices(Action<IServiceRegistration> registration) instead")]
    IModuleInitialization RegisterServices(Func<IServiceRegistration, Task> registration);

    /// <summary>
    /// Final initialization of the object. After that, the application itself is initialized and started or an error occurs.
    /// </summary>
    /// <param name="registration">Asynchronous connection action</param>
    /// <returns>Fluent interface</returns>
    [Obsolete("Use ConfigureServices(Action<IServiceConfiguration> configuration) instead")]
    IModuleInitialization ConfigureServices(Func<IServiceConfiguration, Task> configuration);
    #endregion Deprecated Start

    /// <summary>
    /// Retrieves a collection of all runtime module types available in the system.
    /// </summary>
    /// <remarks>This method provides access to the module types that have been registered for use in the
    /// current execution context. The enumeration reflects all modules currently known to the system at the time of
    /// the call.</remarks>
    /// <returns>An <see cref="IEnumerable{T}"/> of <see cref="Type"/> objects representing the available module types. The
    /// collection may be empty if no modules are registered.</returns>
    IEnumerable<Type> EnumerateModules();
}
