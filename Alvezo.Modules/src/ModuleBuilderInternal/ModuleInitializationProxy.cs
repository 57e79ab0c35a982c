/*
 * Gives one module a view of the shared InternalModuleBuilder. Each registration method forwards
 * the callback together with this module's Type, so the builder can link the callback to its
 * owner, and then returns the proxy for chaining. The query methods and SetInitializationMode
 * forward without the type.
 */
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.ModuleBuilderInternal;

internal class ModuleInitializationProxy : IModuleInitialization
{
    InternalModuleBuilder _builder;
    Type _moduleType;

    internal ModuleInitializationProxy(InternalModuleBuilder builder, Type moduleType)
    {
        _builder = builder;
        _moduleType = moduleType;
    }

    /// <summary>
    /// The async overload is made synchronous by blocking on Wait, so an exception from the task
    /// surfaces wrapped in an AggregateException.
    /// </summary>
    public IModuleInitialization ConfigureServices(Func<IServiceConfiguration, Task> configuration) => ConfigureServices(c => configuration(c).Wait());
    public IModuleInitialization ConfigureServices(Action<IServiceConfiguration> configuration)
    {
        _builder.AddConfigureServices(_moduleType, configuration);
        return this;
    }

    /// <summary>
    /// Same blocking wrapper as for ConfigureServices, with the same AggregateException wrapping of
    /// failures.
    /// </summary>
    public IModuleInitialization RegisterServices(Func<IServiceRegistration, Task> registration) => RegisterServices(r => registration(r).Wait());
    public IModuleInitialization RegisterServices(Action<IServiceRegistration> registration)
    {
        _builder.AddRegisterServices(_moduleType, registration);
        return this;
    }

    public T GetRequiredDefaultInterface<T>() => _builder.GetRequiredDefaultInterface<T>();

    public T GetUserObject<T>() => _builder.GetUserObject<T>();

    public void SetInitializationMode(ModuleInitializationMode mode, int programExitCode = 0)
    {
        _builder.SetInitializationMode(mode, programExitCode);
    }

    public IModuleInitialization ConfigureHost(Action<IHostConfiguration> configuration)
    {
        _builder.AddConfigureHost(_moduleType, configuration);
        return this;
    }

    public IModuleInitialization ValidateApplication(Action<IValidateApplicationContext> validate)
    {
        _builder.AddValidateApplication(_moduleType, validate); 
        return this;
    }

    public IEnumerable<Type> EnumerateModules() => _builder.EnumerateModules();
}
