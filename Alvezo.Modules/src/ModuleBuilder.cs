/*
 * ModuleBuilder is the public front for configuring and running a modular application, and it
 * forwards almost all work to an internal builder. The constructor picks a console or web internal
 * builder from the default configuration type's name, and the static factories then attach the
 * matching runner factory, passing it this instance. Callers add modules, services, host
 * configuration, validation and user objects first, then call Run. Run creates a runner through
 * the factory or an override and awaits it, while the internal methods forward the lifecycle steps
 * (initialize, create, start, stop) to the internal builder. The state queries turn task statuses
 * into module entry states.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Alvezo.Modules.Interfaces;
using Alvezo.Modules.ModuleBuilderInternal;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Options;

namespace  Alvezo.Modules;

public class ModuleBuilder : IModuleBuilder, IAsyncDisposable, IRunnerConfiguration
{
    public ProductVersionInfo ProductVersion => _versionInfo;
    public IApplicationRunner? Runner => _runner;
    private readonly ProductVersionInfo _versionInfo;
    /// <summary>
    /// Holds all registration and lifecycle state; nearly every member of this class delegates to
    /// it.
    /// </summary>
    internal readonly InternalModuleBuilder _builder;

    public ModuleBuilder(
        ProductVersionInfo? versionInfo = null,
        Type? defaultConfigurationType = null,
        string? entryAssemblyName = null
    )
    {
        // When no version info is given, the product name falls back from the explicit entry
        // assembly name to the entry assembly's name, then to a generated "A {executing assembly}
        // Application" text. The version is fixed at 1.0, and the API version and description are
        // marked Invalid.
        _versionInfo = versionInfo ?? new ProductVersionInfo(
            new ProductName()
            {
                Name = entryAssemblyName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? $"A {Assembly.GetExecutingAssembly().GetName().Name} Application"
            },
            new ProductVersion(1, 0),
            DefaultApiVersion.Invalid,
            AppDescription.Invalid
        );

        // Only the simple type Name is compared, not the namespace. A null type or any other name
        // falls through to the web builder, so new ModuleBuilder() alone builds a web setup.
        switch(defaultConfigurationType?.Name)
        {
            case nameof(Registration.DefaultConfigurations.DefaultConfigurationConsole):
                _builder = InternalModuleBuilder.CreateConsoleWithoutWeb(_versionInfo, defaultConfigurationType, entryAssemblyName);
                break;
            default:
                _builder = InternalModuleBuilder.CreateDefaultWeb(_versionInfo, defaultConfigurationType, entryAssemblyName);
                break;
        }
    }

    public static ModuleBuilder CreateConsoleWithoutWeb(ProductVersionInfo? versionInfo = null, Type? defaultConfigurationType = null)
    {
        // Defaulting to DefaultConfigurationConsole makes the constructor take the console branch;
        // no entry assembly name is forwarded here, so the product name comes from the entry
        // assembly.
        defaultConfigurationType = defaultConfigurationType ?? typeof(Registration.DefaultConfigurations.DefaultConfigurationConsole);
        var ret = new ModuleBuilder(versionInfo, defaultConfigurationType);
        // The runner factory is set after construction because it needs the finished builder,
        // which its runner uses to call back into the lifecycle methods.
        ret._builder.RunnerFactory = new Alvezo.Modules.Runners.HostedApplicationRunner.Factory(ret);
        return ret;
    }

    public static ModuleBuilder CreateDefaultWeb(ProductVersionInfo? versionInfo = null, Type? defaultConfigurationType = null, string? externalEntryAssemblyName = null)
    {
        defaultConfigurationType = defaultConfigurationType ?? typeof(Registration.DefaultConfigurations.DefaultConfiguration);
        var ret = new ModuleBuilder(versionInfo, defaultConfigurationType, externalEntryAssemblyName);
        ret._builder.RunnerFactory = new Alvezo.Modules.Runners.WebHostApplicationRunner.Factory(ret);
        return ret;
    }

    /// <summary>
    /// Name of an optional public static method that a module type may declare; it is looked up by
    /// reflection after the module is added.
    /// </summary>
    private const string MethodConfigureRunner = nameof(IMainBase.ConfigureRunner);

    /// <summary>
    /// Added to the int value of a priority so that system-module registrations sort far below
    /// ordinary ones; for example, a priority with value 100 becomes -1073741724.
    /// </summary>
    private const int SystemModulePriorityOffset = -0x40000000;

    /// <summary>
    /// The DynamicallyAccessedMembers annotation keeps T's public constructors under trimming. The
    /// module is registered before its ConfigureRunner hook runs, so the hook sees it as added.
    /// </summary>
    public IModuleBuilder AddModule<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] T>() where T : IMainBase
    {
        _builder.AddModule<T>();
        InvokeConfigureRunner(typeof(T));
        return this;
    }

    public IModuleBuilder AddModule<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicConstructors)] T>(params object[] args) where T : IMainBase
    {
        _builder.AddModule<T>(args);
        InvokeConfigureRunner(typeof(T));
        return this;
    }

    private void InvokeConfigureRunner(Type moduleType)
    {
        // The lookup matches only a public static method whose single parameter is exactly
        // IRunnerConfiguration. If there is none, method is null and nothing happens. Exceptions
        // thrown inside the hook reach the caller wrapped in a TargetInvocationException.
        var method = moduleType.GetMethod(MethodConfigureRunner, BindingFlags.Public | BindingFlags.Static, new Type[] { typeof(IRunnerConfiguration) });
        method?.Invoke(null, new object[] { this });
    }

    public ModuleStateResult GetModuleState<T>() where T : IMainBase
    {
        // Precedence: a running task decides the state first, then an initialization error, then
        // any configure errors, and otherwise the module is just Added. An unregistered T gives
        // NotFound.
        if (_builder.TryGetRunningTask<T>(out var task))
        {
            return ModuleStateResult.CreateFound<T>(Convert(task.Status), task?.Exception);
        }
        else if (_builder.TryGetModuleInfo<T>(out var info))
        {
            if (info.InitializationError != null)
                return ModuleStateResult.CreateFound<T>(Enumerations.ModuleEntryState.InitFailed, new AggregateException(info.InitializationError));
            else if (info.ConfigureErrors != null && info.ConfigureErrors.Count > 0)
                return ModuleStateResult.CreateFound<T>(Enumerations.ModuleEntryState.ConfigureFailed, new AggregateException(info.ConfigureErrors));
            else
                return ModuleStateResult.CreateFound<T>(Enumerations.ModuleEntryState.Added, null);
        }
        else
            return ModuleStateResult.NotFound;
    }

    public ModuleStateResult GetHostState()
    {
        if (_builder.TryGetHostTask(out var task))
        {
            // Same status mapping as for modules, but with no module type attached.
            return ModuleStateResult.CreateFound(Convert(task.Status), task?.Exception, null);
        }
        else
            return ModuleStateResult.NotFound;
    }

    /// <summary>
    /// Returns one result per system module info. When several running tasks share a module type,
    /// only the first is used.
    /// </summary>
    public ModuleStateResult[] GetSystemModuleStates()
    {
        IEnumerable<InternalModuleInfo> infos = _builder.GetSystemModuleInfos();
        IEnumerable<Alvezo.Modules.ModuleBuilderInternal.RunningTaskEntry> tasks = _builder.GetSystemModuleRunningTasks();
        // Left join keyed on module type: a system module with no running-task entry is reported
        // as "Added".
        return infos.GroupJoin(tasks, i => i.Type, t => t.ModuleInfo.Type, (i, ts) => { var t = ts.FirstOrDefault(); return ModuleStateResult.CreateFound(t == null ? Alvezo.Modules.Enumerations.ModuleEntryState.Added : Convert(t.RunningTask.Status), t?.RunningTask?.Exception, i.Type); }).ToArray();
    }

    /// <summary>
    /// Maps the TaskStatus values onto the coarser module states; unknown values fall back to
    /// Added.
    /// </summary>
    private static Alvezo.Modules.Enumerations.ModuleEntryState Convert(TaskStatus status)
    {

#pragma warning disable IDE0066 // Konvertieren in switch-Anweisung
        switch (status)
#pragma warning restore IDE0066 // Konvertieren in switch-Anweisung
        {
            case TaskStatus.Created: return Alvezo.Modules.Enumerations.ModuleEntryState.Added;
            case TaskStatus.WaitingForActivation:
            case TaskStatus.WaitingToRun:
            case TaskStatus.Running:
            case TaskStatus.WaitingForChildrenToComplete:
                return Alvezo.Modules.Enumerations.ModuleEntryState.Running;
            // A canceled task is reported as Completed.
            case TaskStatus.Canceled:
            case TaskStatus.RanToCompletion: return Alvezo.Modules.Enumerations.ModuleEntryState.Completed;
            case TaskStatus.Faulted: return Alvezo.Modules.Enumerations.ModuleEntryState.Failed;
            default: return Alvezo.Modules.Enumerations.ModuleEntryState.Added;
        }
    }

    /// <summary>
    /// Set when Run starts and not cleared anywhere in this class, so AssertRunning only checks
    /// that Run was entered at some point.
    /// </summary>
    bool isRunning = false;
    private IApplicationRunner? _runner;

    public async Task Run(
        Alvezo.Modules.Enumerations.TerminationBehavior terminationBehavior = Alvezo.Modules.Enumerations.TerminationBehavior.SimplyWaitForRunningModules,
        Alvezo.Modules.Enumerations.ModuleRunType runType = Alvezo.Modules.Enumerations.ModuleRunType.Unspecified,
        int timeout = -1,
        Alvezo.Modules.Enumerations.RunModuleExitMode exitImmediately = Alvezo.Modules.Enumerations.RunModuleExitMode.ExitImmediately)
    {
        isRunning = true;
        try
        {
            // An ApplicationRunOptions object registered earlier by the caller takes precedence,
            // and in that case the Run parameters are ignored.
            if(_builder.GetUserObjectOrDefault<ApplicationRunOptions>() == null)
                AddUserObject<ApplicationRunOptions>(new ApplicationRunOptions(terminationBehavior, runType, timeout, exitImmediately));
            // A base runner factory is required even when an override exists, because the override
            // receives it and may wrap it.
            if( _builder.RunnerFactory == null)
                throw new InvalidOperationException("No application runner registered");
            if(_builder.OverrideRunnerFactory != null)
                _runner = _builder.OverrideRunnerFactory?.Create(_builder.RunnerFactory) ?? throw new InvalidOperationException("override runner factory returned null");
            else
                _runner = _builder.RunnerFactory.Create() ?? throw new InvalidOperationException("runner factory returned null");
            await _runner.RunAsync();
        }
        catch (Exception ex)
        {
            // Every failure, including one raised by the runner itself, is reported to the
            // internal builder as a wrapped fatal error before the original exception is rethrown
            // with its stack intact.
            _builder.TerminateEarlyFatalError(new Exception("Fatal error", ex));
            throw;
        }
    }

    private readonly string CommandLineContinue = "continue";
    /// <summary>
    /// The command line is always parsed first. If any process argument equals "continue"
    /// regardless of case, the parse result is replaced with Default_Continue; for example,
    /// "app.exe --help CONTINUE" still continues.
    /// </summary>
    internal async Task<CommandLineParseResult> CallCommandLine()
    {
        var result = await _builder.CallParseCommandLine();
        
        if(Environment.GetCommandLineArgs().Select(s => s.ToLowerInvariant()).Any(s => s.Equals(CommandLineContinue)))
        {
            return CommandLineParseResult.Default_Continue;
        }
        else
            return result;
    }

    public Task WaitTillInitializedAsync()
    {
        // Throws if Run has not been called yet, so initialization can only be awaited once a run
        // has begun.
        AssertRunning();
        return _builder.WaitTillInitializedAsync();
    }

    internal void NotifyInitialized()
    {
        _builder.SetModuleStateInitialized();
    }

    public Task Stop(CancellationToken cancellationToken = default)
    {
        // Returns a completed task when no runner has been created yet, so calling Stop before Run
        // does nothing.
        return _runner?.StopAsync(cancellationToken) ?? Task.CompletedTask;
    }

    public async Task<IServiceProvider> GetServiceProviderAsync()
    {
        return await _builder.GetServiceProviderAsync();
    }

    public IModuleBuilder ConfigureServices(Func<IServiceConfiguration, Task> configuration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        // The async delegate is run synchronously through Wait, which blocks the calling thread;
        // its exceptions surface wrapped in an AggregateException.
        _builder.ConfigureServices(null, (c) => configuration(c).Wait(), prio);
        return this;
    }

    private void AssertRunning()
    {
        if (!isRunning)
            throw new InvalidOperationException("Not running - call IModuleBuilder.Run(...) first!");
    }

    private void AddToSystemModule(Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        // Registers with the priority shifted by SystemModulePriorityOffset, which marks the
        // registration for the system module rather than application modules.
        _builder.RegisterServices(null, registration, (PriorityModuleRegisterConfig)(SystemModulePriorityOffset + (int)prio));
    }

    private void AddToSystemModule(Func<IServiceRegistration, Task> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        // Blocks on the async registration through Wait so it can reuse the synchronous overload.
        AddToSystemModule((r) => registration(r).Wait(), prio);
    }

    public IModuleBuilder RegisterSystemServices(Func<IServiceRegistration, Task> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        AddToSystemModule(registration, prio);
        return this;
    }

    public IModuleBuilder RegisterServicesForSystemModules(Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        AddToSystemModule(registration, prio);
        return this;
    }

    /// <summary>
    /// Uses the same blocking Wait wrapping as the async ConfigureServices overload.
    /// </summary>
    public IModuleBuilder RegisterServices(Func<IServiceRegistration, Task> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application) =>
        RegisterServices((r) => registration(r).Wait(), prio);

    public IModuleBuilder RegisterServices(Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        _builder.RegisterServices(null, registration, prio);
        return this;
    }
    public IModuleBuilder ConfigureServices(Action<IServiceConfiguration> configuration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Application)
    {
        _builder.ConfigureServices(null, configuration, prio);
        return this;
    }
    public IModuleBuilder ConfigureHost(
        Action<IHostConfiguration> configuration)
    {
        _builder.AddConfigureHost(null, configuration);
        return this;
    }

    private Dictionary<Type, object>? _userObjectCache = null;

    /// <summary>
    /// The object goes to the internal builder first. Adding the same T a second time makes
    /// Dictionary.Add throw an ArgumentException after the builder call has already run.
    /// </summary>
    public IModuleBuilder AddUserObject<T>(T o) where T : class
    {
        _builder.AddUserObject<T>(o);
        if (_userObjectCache == null)
            _userObjectCache = new Dictionary<Type, object>();
        _userObjectCache.Add(typeof(T), o);
        return this;
    }

    /// <summary>
    /// Stops the internal builder with no cancellation; SuppressFinalize is called first so a
    /// finalizer never runs for a disposed instance.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        await _builder.Stop(CancellationToken.None);
    }

    /// <summary>
    /// Takes a snapshot array, so later configure errors do not show up in a returned state.
    /// </summary>
    public ApplicationState GetApplicationState() => new ApplicationState(_builder.GetApplicationConfigureErrors().ToArray());

    public void RunRegisterServices(IServiceRegistration reg)
    {
        // Runs the collected service registrations against the given registration target.
        _builder.ServiceInitialization(reg);
    }

    public void RunConfigureServices(Microsoft.AspNetCore.Builder.IApplicationBuilder app, Microsoft.AspNetCore.Hosting.IWebHostEnvironment env)
    {
        // Runs the collected configuration callbacks against the ASP.NET Core application builder
        // and environment.
        _builder.CallServiceConfigurationFunctions(app, env);
    }

    public T GetUserObject<T>() where T : class
    {
        return _builder.GetUserObjectOrDefault<T>();
    }

    /// <summary>
    /// Equivalent to WaitTillModulesStartedAsync with the AllModules filter.
    /// </summary>
    public Task WaitTillModulesStarted() => _builder.WaitForAllModulesStartedAsync();

    internal async Task RunModuleInitializersAsync()
    {
        await _builder.CallModuleInitializationMethod();
    }

    internal void CreateModules(IServiceProvider services)
    {
        _builder.CreateModules(services);
    }

    internal void StartModules(IServiceProvider services)
    {
        _builder.CallModulesMain(services);
    }

    internal void RunConfigureHost(IHostConfiguration hostConfiguration)
    {
        _builder.CallConfigureHostFunctions(hostConfiguration);
    }

    internal Task StopInternal(CancellationToken cancellationToken)
    {
        return _builder.Stop(cancellationToken);
    }

    internal void RunValidateApplication(IValidateApplicationContextProvider context)
    {
        _builder.CallValidateApplicationFunctions(context);
    }

    internal void NotifyStopped()
    {
        _builder.SetModuleStateStopped();
    }

    internal void NotifyServiceProviderReady(IServiceProvider s)
    {
        _builder.NotifyServiceProviderReady(s);
    }

    internal void SetHostTask(Task task)
    {
        _builder.SetHostTask(task);
    }

    internal Task WaitForRunningTasks()
    {
        return _builder.WaitForAllTasks();
    }

    public void OverrideRunner(IOverrideApplicationRunnerFactory overrideFactory)
    {
        _builder.OverrideRunnerFactory = overrideFactory;
    }

    public Task WaitTillModulesStartedAsync(ModuleFilter filter = ModuleFilter.AllModules)
    {
        // Any filter other than OnlySystemModules waits for every module.
        return filter switch
        {
            ModuleFilter.OnlySystemModules => _builder.WaitForSystemModulesStartedAsync(),
            _ => _builder.WaitForAllModulesStartedAsync()
        };
    }

    internal T GetRequiredDefaultInterface<T>() => _builder.GetRequiredDefaultInterface<T>();

    public IModuleBuilder ValidateApplication(Action<IValidateApplicationContext> validate)
    {
        // A null owner is passed, as with the other builder-level registrations in this class.
        _builder.AddValidateApplication(null, validate);
        return this;
    }
}
