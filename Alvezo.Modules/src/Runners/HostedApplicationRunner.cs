/*
 * Runs a module-based application on the .NET generic host, and the derived runner adds an ASP.NET
 * Core web host. The constructor adds four steps to the base runner's sequence: configure host,
 * build host, validate application right after the build, and run host before modules start. It
 * also sets up the environment, configuration and module service registration on the host builder
 * at once. Modules see the builder only through proxies whose Build throws, so DoBuildHost is
 * where the host gets built. The runner then acts as the host's lifetime and turns Ctrl+C, process
 * exit and SIGTERM into its own stop path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Exceptions;
using Alvezo.Modules.Interfaces;
using Alvezo.Modules.ModuleBuilderInternal;
using Alvezo.Modules.Registration;
using Alvezo.Shared.Modules.Environment.Paths;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using Alvezo.Shared.Modules.ValueObjects;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using ApplicationRunOptions = Alvezo.Shared.Modules.Options.ApplicationRunOptions;

namespace Alvezo.Modules.Runners
{
    /// <summary>
    /// Implements IHostLifetime so the host resolves this runner as its lifetime once
    /// ConfigureRunnerServices registers it.
    /// </summary>
    public class HostedApplicationRunner : ApplicationRunnerBase, IHostLifetime
    {
        /// <summary>
        /// Token the host passes to WaitForStartAsync, reused when Ctrl+C stops the runner; null
        /// until that call.
        /// </summary>
        private CancellationToken? cancellationTokenFramework;

        /// <summary>
        /// Creates plain hosted runners: the one-argument constructor starts from
        /// Host.CreateDefaultBuilder, and the other takes a builder from the caller.
        /// </summary>
        public class Factory : IApplicationRunnerFactory
        {
            protected readonly IHostBuilder _hostBuilder;
            protected readonly ModuleBuilder _moduleBuilder;

            public Factory(ModuleBuilder moduleBuilder)
            :this(moduleBuilder, Host.CreateDefaultBuilder())
            {
                
            }

            public Factory(ModuleBuilder moduleBuilder, IHostBuilder hostBuilder)
                {
                    _moduleBuilder = moduleBuilder;
                    _hostBuilder = hostBuilder;
                }

            public virtual IApplicationRunner Create() => new HostedApplicationRunner(_moduleBuilder, _hostBuilder);
        }


        /// <summary>
        /// Given to modules in the configure-host step. Configuration calls are forwarded to the
        /// real builder and return the proxy for chaining, while Build throws.
        /// </summary>
        private class HostBuilderProxy : IHostBuilder, Microsoft.AspNetCore.Hosting.Infrastructure.ISupportsConfigureWebHost
        {
            private readonly IHostBuilder _target;
            private readonly ILogger _logger;

            public IDictionary<object, object> Properties => _target.Properties;

            public HostBuilderProxy(IHostBuilder target, ILogger logger)
            {
                _target = target;
                _logger = logger;
            }

            public IHost Build()
            {
                throw new NotSupportedException();
            }

            public IHostBuilder ConfigureAppConfiguration(Action<HostBuilderContext, IConfigurationBuilder> configureDelegate)
            {
                _target.ConfigureAppConfiguration(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureContainer<TContainerBuilder>(Action<HostBuilderContext, TContainerBuilder> configureDelegate)
            {
                _target.ConfigureContainer<TContainerBuilder>(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureHostConfiguration(Action<IConfigurationBuilder> configureDelegate)
            {
                _target.ConfigureHostConfiguration(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureServices(Action<HostBuilderContext, IServiceCollection> configureDelegate)
            {
                _target.ConfigureServices(configureDelegate);
                return this;
            }

            /// <summary>
            /// Because the proxy implements ISupportsConfigureWebHost, a module's ConfigureWebHost
            /// call arrives here and is dropped, since this runner has no web host.
            /// </summary>
            public IHostBuilder ConfigureWebHost(Action<IWebHostBuilder> configure, Action<WebHostBuilderOptions> configureOptions)
            {
                _logger.LogDebug("Ignoring ConfigureWebHost in non-web application");
                return this;
            }

            public IHostBuilder UseServiceProviderFactory<TContainerBuilder>(IServiceProviderFactory<TContainerBuilder> factory)
            {
                _target.UseServiceProviderFactory<TContainerBuilder>(factory);
                return this;
            }

            public IHostBuilder UseServiceProviderFactory<TContainerBuilder>(
                Func<HostBuilderContext, IServiceProviderFactory<TContainerBuilder>> factory)
            {
                _target.UseServiceProviderFactory<TContainerBuilder>(factory);
                return this;
            }
        }

        /// <summary>
        /// Collects the validation messages from all modules, each tagged with its module, for
        /// DoValidateApplication to evaluate afterwards.
        /// </summary>
        private class ValidateApplicationContextCapture : IValidateApplicationContextProvider
        {
            private readonly HostedApplicationRunner _applicationRunner;

            public ValidateApplicationContextCapture(HostedApplicationRunner applicationRunner)
            {
                _applicationRunner = applicationRunner;
            }

            public List<(InternalModuleInfo ModuleInfo, IValidationMessage Message)> Messages { get; } = new();

            /// <summary>
            /// Each module gets its own context, so AddMessage records which module a message came
            /// from.
            /// </summary>
            public IValidateApplicationContext GetContext(InternalModuleInfo moduleInfo) => new ValidateApplicationContext(this, moduleInfo);
            

            private class ValidateApplicationContext : IValidateApplicationContext
            {
                private readonly ValidateApplicationContextCapture _capture;
                private readonly InternalModuleInfo _moduleInfo;

                public ValidateApplicationContext(ValidateApplicationContextCapture capture, InternalModuleInfo moduleInfo)
                {
                    _capture = capture;
                    _moduleInfo = moduleInfo;
                }

                /// <summary>
                /// The snapshot exists only between the build and the end of validation; when it is
                /// null this yields an empty sequence.
                /// </summary>
                public IEnumerable<ServiceDescriptor> Services => _capture._applicationRunner.ServiceDescriptorsSnapshot ?? Enumerable.Empty<ServiceDescriptor>();
                /// <summary>
                /// Usable because validation runs after the build step; before that step _host is
                /// still null.
                /// </summary>
                public IHost Host => _capture._applicationRunner._host!;

                public IConfiguration Configuration => _capture._applicationRunner._host!.Services.GetRequiredService<IConfiguration>();

                public void AddMessage(IValidationMessage message)
                {
                    _capture.Messages.Add((_moduleInfo, message));
                }
            }
        }

        /// <summary>
        /// Copy of the final service collection, taken by the last ConfigureServices callback in
        /// DoBuildHost and set back to null once validation finishes.
        /// </summary>
        internal List<ServiceDescriptor> ServiceDescriptorsSnapshot { get; private set; } = null!;
        protected const string StepConfigureHost = "ConfigureHost";
        protected const string StepValidateApplication = "ValidateApplication";
        protected const string StepBuildHost = "BuildHost";
        protected const string StepRunHost = "RunHost";
        /// <summary>
        /// The real builder; modules only ever receive it wrapped in a proxy.
        /// </summary>
        protected readonly IHostBuilder HostBuilder;
        private IHost _host = null!;

        public HostedApplicationRunner(ModuleBuilder moduleBuilder, IHostBuilder hostBuilder) : base(moduleBuilder)
        {
            HostBuilder = hostBuilder;
            // Resulting order around the base steps: ConfigureHost before NotifyInitialized,
            // BuildHost before NotifyServiceProviderReady, ValidateApplication directly after
            // BuildHost, and RunHost before StartModules.
            InsertBeforeRunStep(StepNotifyInitialized, StepConfigureHost, DoConfigureHost);
            InsertBeforeRunStep(StepNotifyServiceProviderReady, StepBuildHost, DoBuildHost);
            // Anchored on the BuildHost step that the previous line adds.
            InsertAfterRunStep(StepBuildHost, StepValidateApplication, DoValidateApplication);
            InsertBeforeRunStep(StepStartModules, StepRunHost, DoRunHost);
            
            // This virtual call runs before any derived constructor body, and
            // WebHostApplicationRunner relies on that to capture its web host builder.
            ConfigureHost(HostBuilder);
        }

        /// <summary>
        /// Set at the start of StopAsync so that the host's call back into IHostLifetime.StopAsync
        /// does not begin a second stop.
        /// </summary>
        private bool isStopping = false;

        protected virtual void ConfigureHost(IHostBuilder hostBuilder)
        {
            // Get environment from program arg or env variable
            ApplicationRunOptions? options = _moduleBuilder.GetUserObject<ApplicationRunOptions>();
            // An early configuration is built from the default JSON files and the command line, so
            // the environment can be chosen before the host's own configuration exists.
            var configurationBuilder = new ConfigurationBuilder();
            BuildAppConfiguration(configurationBuilder);
            var earlyConfig = configurationBuilder.Build();
            var env = ApplicationEnvironmentHelper.GetEnvironment(earlyConfig, options?.EnvironmentName);

            hostBuilder.UseEnvironment(env.EnvironmentName);
            // Makes the early values part of the app configuration; the true argument gives the
            // host configuration the job of disposing it.
            hostBuilder.ConfigureAppConfiguration((_, c) => c.AddConfiguration(earlyConfig, true));
            // Runs when the host is built. Module registration receives the host configuration
            // cast to IConfigurationRoot, the real builder, no web host builder, the product
            // version and the environment resolved above.
            hostBuilder.ConfigureServices((ctx, services) => InvokeModuleConfigureServices((IConfigurationRoot)ctx.Configuration, services, hostBuilder, null, _moduleBuilder.ProductVersion.ToVersionInfo(), env));
        }


        protected void BuildAppConfiguration(IConfigurationBuilder c)
        {
            c.AddDefaultJsonConfigurations();
            // The first command-line element is the program path, so it is skipped and the rest
            // become configuration entries.
            c.AddCommandLine(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        /// <summary>
        /// DoBuildHost adds this after module registration, so this IHostLifetime entry comes later
        /// than any registered before it.
        /// </summary>
        protected virtual void ConfigureRunnerServices(IServiceCollection services)
        {
            // Remain running as foreground process
            services.AddSingleton<IHostLifetime>(this);
        }

        protected void InvokeModuleConfigureServices(IConfigurationRoot config, IServiceCollection services,
            IHostBuilder hostBuilder,
            IWebHostBuilder? webHostBuilder, VersionInfo versionInfo,
            IApplicationEnvironment environment)
        {
            // Bundles what modules need for registration, including a modules configuration helper
            // over the same configuration and services.
            var serviceRegistration = new ServiceRegistration(services, config, hostBuilder, webHostBuilder, versionInfo, environment,
                new ModulesConfigurationHelper(config, services));
            _moduleBuilder.RunRegisterServices(serviceRegistration);
        }

        /// <summary>
        /// Stops the base runner first and then the host, and throws if the host was never built.
        /// isStopping is raised before either, so the host's lifetime callback returns straight
        /// away.
        /// </summary>
        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            AssertHostBuilt();
            isStopping = true;
            await base.StopAsync(cancellationToken);
            await _host.StopAsync(cancellationToken);
        }

        /// <summary>
        /// Gets a logger through the default logger interface without needing the built host's
        /// services.
        /// </summary>
        private ILogger GetLogger()
        {
            IDefaultLogger dflLogger = _moduleBuilder.GetRequiredDefaultInterface<IDefaultLogger>();
            return dflLogger.GetUninitializedFrameworkLogger<HostedApplicationRunner>();
        }

        /// <summary>
        /// Null here; the web runner overrides this to give modules a web host builder proxy.
        /// </summary>
        protected virtual IWebHostBuilder? GetConfigureHostWebHostBuilder() => null;

        protected virtual IHostBuilder GetConfigureHostHostBuilder() =>
            new HostBuilderProxy(HostBuilder, GetLogger());

        /// <summary>
        /// When the user supplied no run options, the fallback values below apply.
        /// </summary>
        protected override ApplicationRunOptions? GetRunOptions() =>
            _moduleBuilder.GetUserObject<ApplicationRunOptions>() ??
            new ApplicationRunOptions(TerminationBehavior.SimplyWaitForRunningModules, ModuleRunType.Unspecified, -1, RunModuleExitMode.ExitImmediately);

        /// <summary>
        /// Valid only after DoBuildHost has succeeded; the provider is the host's own.
        /// </summary>
        protected override IServiceProvider GetServiceProvider()
        {
            AssertHostBuilt();
            return _host.Services;
        }


        /// <summary>
        /// MemberNotNull tells the compiler that _host is non-null after this returns, so callers
        /// need no further null handling.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_host))]
        private void AssertHostBuilt()
        {
            if (_host == null)
                throw new Exception("Host is not built");
        }

        #region RunSteps

        /// <summary>
        /// Modules configure the host through proxies, so they can add configuration and services
        /// but cannot build it.
        /// </summary>
        private ValueTask<RunStepResult> DoConfigureHost()
        {
            _moduleBuilder.RunConfigureHost(new HostConfiguration(
                GetConfigureHostHostBuilder(),
                _moduleBuilder.Runner,
                GetConfigureHostWebHostBuilder()));

            return ValueTask.FromResult(new RunStepResult(false)); // Validation will be done in other step
        }

        private ValueTask<RunStepResult> DoValidateApplication()
        {
            var context = new ValidateApplicationContextCapture(this);
            _moduleBuilder.RunValidateApplication(context);
            // Nothing reads the service snapshot after validation, so it is released here.
            ServiceDescriptorsSnapshot = null!;
            bool terminateApplication = false;
            ILogger logger = GetLogger();
            foreach (var (module, message) in context.Messages)
            {
                if (message.IsError)
                {
                    // Any single error that asks for termination ends the application: errors
                    // flagged false, true and false give true.
                    terminateApplication |= message.TerminateApplication;
                    logger.LogError("Validation Error: {Message}", message.Message);
                    // Errors are also stored on the module's ConfigureErrors as a
                    // ValidationErrorException, while warnings are only logged.
                    module.ConfigureErrors.Add(new ValidationErrorException(module.Type, message));
                }
                else
                {
                    logger.LogWarning("Validation: {Message}", message.Message);
                }
            }
            return ValueTask.FromResult(new RunStepResult(terminateApplication));
        }

        private ValueTask<RunStepResult> DoBuildHost()
        {
            // Both callbacks are added after every module registration, so they run after those
            // registrations when the host is built.
            HostBuilder.ConfigureServices(ConfigureRunnerServices);
            // Runs after every earlier ConfigureServices callback, so the snapshot holds the full
            // collection that validation will inspect.
            HostBuilder.ConfigureServices(services => ServiceDescriptorsSnapshot = services.ToList());

            try
            {
                _host = HostBuilder.Build();
            }
            catch (Exception e)
            {
                // A build failure comes back as a faulted result instead of being thrown out of
                // the step.
                return ValueTask.FromException<RunStepResult>(e);
            }
            return ValueTask.FromResult(new RunStepResult(false));
        }

        private ValueTask<RunStepResult> DoRunHost()
        {
            AssertHostBuilt();
            // RunAsync is not awaited: it runs until shutdown, and its task is handed to the
            // module builder.
            var task = _host.RunAsync();
            _moduleBuilder.SetHostTask(task);
            // If the task has already faulted when RunAsync returns, the step fails with its
            // AggregateException.
            if (task.IsFaulted)
                return ValueTask.FromException<RunStepResult>(task.Exception!);
            return ValueTask.FromResult(new RunStepResult(false));
        }

        #endregion

        #region IHostLifetime

        Task IHostLifetime.StopAsync(CancellationToken cancellationToken)
        {
            // While the runner's own StopAsync is running, the host calls back here, and returning
            // early avoids entering the stop a second time.
            if (isStopping)
                return Task.CompletedTask;

            return StopAsync(cancellationToken);
        }

        Task IHostLifetime.WaitForStartAsync(CancellationToken cancellationToken)
        {
            // Registers the stop triggers and returns at once, so host startup carries on without
            // waiting.
            cancellationTokenFramework = cancellationToken;
            // Use ctrl-c (process termination) to stop application, use same shutdown behaviour as for ctrl+c
            Console.CancelKeyPress += OnCancelKeyPress;
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            // The runtime no longer raises ProcessExit for SIGTERM (systemctl stop), so it gets the same stop.
            _sigTermRegistration = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => OnProcessExit(null, EventArgs.Empty));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Kept in a field so the SIGTERM handler stays registered; disposing the registration
        /// would remove it.
        /// </summary>
        private PosixSignalRegistration? _sigTermRegistration;

        /// <summary>
        /// This is an async void event handler, so every exception has to be caught here because
        /// none can reach a caller.
        /// </summary>
        private async void OnCancelKeyPress(object? sender, ConsoleCancelEventArgs e)
        {
            try
            {
                // Cancelling the event keeps the process from ending at once, so the graceful stop
                // can run.
                e.Cancel = true;
                // Uses the token the host passed to WaitForStartAsync, or the default token if
                // none was stored.
                await StopAsync(cancellationTokenFramework.GetValueOrDefault());
            }
            catch
            {
                // ignored
            }
        }

        private void OnProcessExit(object? sender, EventArgs e)
        {
            try
            {
                // Blocks so the stop finishes before the handler returns, for both process exit
                // and SIGTERM; the default token allows no cancellation.
                StopAsync(default!).Wait();
            }
            catch
            {
                // ignored
            }
        }

        #endregion
    }

    /// <summary>
    /// Same steps as the base runner, plus an ASP.NET Core web host whose Configure callback passes
    /// the application builder and environment to the module builder.
    /// </summary>
    public class WebHostApplicationRunner : HostedApplicationRunner
    {
        public class Factory : HostedApplicationRunner.Factory
        {
            public Factory(ModuleBuilder moduleBuilder) : base(moduleBuilder)
            {
            }

            public Factory(ModuleBuilder moduleBuilder, IHostBuilder hostBuilder) : base(moduleBuilder, hostBuilder)
            {
            }


            /// <summary>
            /// Overrides Create so the inherited constructors produce web runners.
            /// </summary>
            public override IApplicationRunner Create() => new WebHostApplicationRunner(_moduleBuilder, _hostBuilder);
        }

        /// <summary>
        /// Forwards web host configuration to the real web host builder but refuses Build, like the
        /// host builder proxies.
        /// </summary>
        private class WebHostBuilderProxy : IWebHostBuilder
        {
            private readonly IWebHostBuilder _target;

            public WebHostBuilderProxy(IWebHostBuilder target)
            {
                _target = target;
            }

            public IWebHost Build()
            {
                throw new NotSupportedException();
            }

            public IWebHostBuilder ConfigureAppConfiguration(Action<WebHostBuilderContext, IConfigurationBuilder> configureDelegate)
            {
                _target.ConfigureAppConfiguration(configureDelegate);
                return this;
            }

            public IWebHostBuilder ConfigureServices(Action<IServiceCollection> configureServices)
            {
                _target.ConfigureServices(configureServices);
                return this;
            }

            public IWebHostBuilder ConfigureServices(Action<WebHostBuilderContext, IServiceCollection> configureServices)
            {
                _target.ConfigureServices(configureServices);
                return this;
            }

            public string? GetSetting(string key) => _target.GetSetting(key);

            public IWebHostBuilder UseSetting(string key, string? value)
            {
                _target.UseSetting(key, value);
                return this;
            }
        }

        private class HostBuilderProxy : IHostBuilder, Microsoft.AspNetCore.Hosting.Infrastructure.ISupportsConfigureWebHost
        {
            private readonly IHostBuilder _target;
            private readonly IWebHostBuilder _webHostTarget;

            public IDictionary<object, object> Properties => _target.Properties;

            public HostBuilderProxy(IHostBuilder target, IWebHostBuilder webHostTarget)
            {
                _target = target;
                _webHostTarget = webHostTarget;
            }

            public IHost Build()
            {
                throw new NotSupportedException();
            }

            public IHostBuilder ConfigureAppConfiguration(Action<HostBuilderContext, IConfigurationBuilder> configureDelegate)
            {
                _target.ConfigureAppConfiguration(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureContainer<TContainerBuilder>(Action<HostBuilderContext, TContainerBuilder> configureDelegate)
            {
                _target.ConfigureContainer<TContainerBuilder>(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureHostConfiguration(Action<IConfigurationBuilder> configureDelegate)
            {
                _target.ConfigureHostConfiguration(configureDelegate);
                return this;
            }

            public IHostBuilder ConfigureServices(Action<HostBuilderContext, IServiceCollection> configureDelegate)
            {
                _target.ConfigureServices(configureDelegate);
                return this;
            }

            /// <summary>
            /// Unlike the non-web proxy, this runs the module's web host configuration at once
            /// against the captured web host builder; the options delegate is not used.
            /// </summary>
            public IHostBuilder ConfigureWebHost(Action<IWebHostBuilder> configure, Action<WebHostBuilderOptions> configureOptions)
            {
                configure(_webHostTarget);
                return this;
            }

            public IHostBuilder UseServiceProviderFactory<TContainerBuilder>(IServiceProviderFactory<TContainerBuilder> factory)
            {
                _target.UseServiceProviderFactory<TContainerBuilder>(factory);
                return this;
            }

            public IHostBuilder UseServiceProviderFactory<TContainerBuilder>(
                Func<HostBuilderContext, IServiceProviderFactory<TContainerBuilder>> factory)
            {
                _target.UseServiceProviderFactory<TContainerBuilder>(factory);
                return this;
            }
        }

        /// <summary>
        /// Set by ConfigureWebHost while the base constructor runs ConfigureHost.
        /// </summary>
        private IWebHostBuilder _webHostBuilder;

        public WebHostApplicationRunner(ModuleBuilder moduleBuilder, IHostBuilder hostBuilder) : base(moduleBuilder, hostBuilder)
        {
            // Checks that the base constructor's ConfigureHost call has already delivered the web
            // host builder.
            if (_webHostBuilder == null)
                throw new ArgumentNullException(nameof(_webHostBuilder), $"The webhost builder should be set through the base constructor but is still null. Check if ConfigureHost is set from {nameof(HostedApplicationRunner)}.ctor(ModuleBuilder, IHostBuilder)");
        }

        protected override void ConfigureHost(IHostBuilder hostBuilder)
        {
            base.ConfigureHost(hostBuilder);
            // The generic host's ConfigureWebHost invokes the delegate immediately, which fills
            // _webHostBuilder before this runner's constructor body checks it.
            hostBuilder.ConfigureWebHost(ConfigureWebHost);
        }

        protected override IWebHostBuilder GetConfigureHostWebHostBuilder() => new WebHostBuilderProxy(_webHostBuilder);
        /// <summary>
        /// Modules get the real host builder and the captured web host builder through proxies, so
        /// their ConfigureWebHost calls reach the same web host.
        /// </summary>
        protected override IHostBuilder GetConfigureHostHostBuilder() => new HostBuilderProxy(HostBuilder, _webHostBuilder);

        protected virtual void ConfigureWebHost(IWebHostBuilder webHostBuilder)
        {
            _webHostBuilder = webHostBuilder;
            // Configure runs when the web host builds its request pipeline, and hands the
            // application builder and hosting environment to the module builder.
            webHostBuilder.Configure((ctx, app) => InvokeModuleConfigure(app, ctx.HostingEnvironment));
        }

        public void InvokeModuleConfigure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            _moduleBuilder.RunConfigureServices(app, env);
        }
    }
}
