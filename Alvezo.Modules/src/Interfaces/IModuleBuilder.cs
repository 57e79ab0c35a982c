using System.Diagnostics.CodeAnalysis;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.ModuleBuilderInternal;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Modules.Interfaces;

/// <summary>
/// Collects modules and their service registration and configuration, then runs and stops them as
/// one application.
/// </summary>
public interface IModuleBuilder : IAsyncDisposable
{

    /// <summary>
    /// Product version information of the application being built.
    /// </summary>
    ProductVersionInfo ProductVersion { get; }
    /// <summary>
    ///     Adds the module.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    IModuleBuilder AddModule<
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)]
        T>() where T : IMainBase;

    /// <summary>
    ///     Adds the module.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="args">The arguments.</param>
    /// <returns></returns>
    IModuleBuilder AddModule<
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)]
        T>(params object[] args) where T : IMainBase;

    /// <summary>
    ///     Gets the state of a specific module that was added by <see cref="AddModule{T}()" />
    /// </summary>
    /// <typeparam name="T">The type of module to be checked</typeparam>
    /// <returns>Returns state of the module</returns>
    ModuleStateResult GetModuleState<T>() where T : IMainBase;


    /// <summary>
    ///     Gets the host state.
    /// </summary>
    /// <returns></returns>
    ModuleStateResult GetHostState();

    /// <summary>
    ///     Gets the state of the module builder itself which is Created by default but will be Running once <see cref="Run" />
    ///     method has been called
    /// </summary>
    /// <returns>State value</returns>
    ApplicationState GetApplicationState();

    /// <summary>
    ///     Waits till the whole application is initialized.
    /// </summary>
    /// <returns></returns>
    Task WaitTillInitializedAsync();

    /// <summary>
    ///     Waits until all modules are started (all started).
    ///     If one IMain implementation fails during start, than this task also is finished
    /// </summary>
    /// <returns>Task</returns>
    Task WaitTillModulesStartedAsync(ModuleFilter filter = ModuleFilter.AllModules);

    /// <summary>
    ///     Gets the service provider asynchronously.
    /// </summary>
    /// <returns></returns>
    Task<IServiceProvider> GetServiceProviderAsync();

    /// <summary>
    ///     Runs this instance.
    ///     This is an asynchronous method and returns when for example one of the sm modules stop
    /// </summary>
    /// <returns></returns>
    Task Run(TerminationBehavior terminationBehavior = TerminationBehavior.SimplyWaitForRunningModules,
        ModuleRunType runType = ModuleRunType.Unspecified, int timeout = -1,
        RunModuleExitMode exitImmediately = RunModuleExitMode.ExitImmediately);

    /// <summary>
    ///     This method requests the whole application to stop running. To really stop it you must await this method.
    ///     After the awaited task is fin    ished you can use the same module builder to start all necessary tasks for
    ///     the modules again, or throw away the builder and create a new one.
    /// </summary>
    /// <param name="cancellationToken">cancellation token to use while stopping</param>
    Task Stop(CancellationToken cancellationToken = default);

    /// <summary>
    /// Replaced by the synchronous overload below; both default to normal priority.
    /// </summary>
    [Obsolete("Use RegisterServices(Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio) instead", false)]
    IModuleBuilder RegisterServices(Func<IServiceRegistration, Task> registration,
        PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);

    /// <summary>
    /// Registers services with a given priority, normal by default.
    /// </summary>
    IModuleBuilder RegisterServices(Action<IServiceRegistration> registration,
        PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);

    /// <summary>
    /// Replaced by RegisterServicesForSystemModules.
    /// </summary>
    [Obsolete("Use RegisterServicesForSystemModules(Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio) instead", false)]
    IModuleBuilder RegisterSystemServices(Func<IServiceRegistration, Task> registration,
    PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);

    /// <summary>
    /// Like RegisterServices, but the services are for system modules.
    /// </summary>
    IModuleBuilder RegisterServicesForSystemModules(Action<IServiceRegistration> registration,
        PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);
    
    /// <summary>
    /// Replaced by the synchronous overload below.
    /// </summary>
    [Obsolete("Use ConfigureServices(Action<IServiceConfiguration> configuration, PriorityModuleRegisterConfig prio) instead", false)]
    IModuleBuilder ConfigureServices(Func<IServiceConfiguration, Task> configuration,
        PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);

    /// <summary>
    /// Configures services with a given priority, normal by default.
    /// </summary>
    IModuleBuilder ConfigureServices(Action<IServiceConfiguration> configuration,
        PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal);

    /// <summary>
    /// Adds a callback that configures the host.
    /// </summary>
    IModuleBuilder ConfigureHost(Action<IHostConfiguration> hostConfiguration);


    /// <summary>
    ///     Callback to validate all module can run the application. The callback receives an
    ///     <see cref="IValidateApplicationContext" />
    /// </summary>
    /// <param name="validate">validation callback</param>
    /// <returns>An <see cref="IModuleBuilder" /></returns>
    IModuleBuilder ValidateApplication(Action<IValidateApplicationContext> validate);


    /// <summary>
    /// Stores an object by its type so it can be fetched again with GetUserObject.
    /// </summary>
    IModuleBuilder AddUserObject<T>(T o) where T : class;
    /// <summary>
    /// Returns the object stored earlier for T through AddUserObject.
    /// </summary>
    T GetUserObject<T>() where T : class;
    /// <summary>
    /// Sets a factory that replaces the runner used for the application.
    /// </summary>
    void OverrideRunner(IOverrideApplicationRunnerFactory overrideFactory);


    /// <summary>
    /// Returns one state entry per system module.
    /// </summary>
    ModuleStateResult[] GetSystemModuleStates();
}

/// <summary>
/// Supplies the validation context handed to the validation callbacks for one module.
/// </summary>
internal interface IValidateApplicationContextProvider
{
    IValidateApplicationContext GetContext(InternalModuleInfo moduleInfo);
}

/// <summary>
/// Picks which modules WaitTillModulesStartedAsync waits for.
/// </summary>
public enum ModuleFilter
{
    AllModules,
    OnlySystemModules
}
