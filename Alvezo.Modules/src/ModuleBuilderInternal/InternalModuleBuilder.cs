/*
 * Runs a module lifecycle. Modules are added with priorities read from ModulePriorityAttribute.
 * Their static ParseCommandLine and InitializeModule methods are then called by reflection in
 * PrioModuleInit order. After that, instances are created from the host's service provider, and
 * each IMainEntry.MainAsync is started and tracked. Modules and default configuration types queue
 * registration, pipeline, host and validation delegates, each stamped with the shared
 * PriorityRegConf value; the Call*Functions methods later run each queue sorted by that value. A
 * small default provider built in the constructor supplies configuration and an early logger
 * before any host exists. Task completion sources signal initialization, provider readiness, start
 * and stop to asynchronous waiters, and Stop cancels the shared token, waits for the tracked tasks
 * and asks the host to stop.
 */
using Alvezo.Modules.Attributes;
using Alvezo.Modules.DefaultServices.Ports;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Exceptions;
using Alvezo.Modules.Interfaces;
using Alvezo.Modules.Logger;
using Alvezo.Modules.Logger.Helper;
using Alvezo.Modules.Main.Builder;
using Alvezo.Modules.ModuleBuilderInternal;
using Alvezo.Modules.ModuleBuilderInternal.Enum;
using Alvezo.Modules.ModuleBuilderInternal.Exceptions;
using Alvezo.Modules.ModuleBuilderInternal.Interfaces;
using Alvezo.Modules.Registration;
using Alvezo.Modules.Registration.DefaultConfigurations;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Environment.Paths;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using Alvezo.Shared.Modules.ValueObjects;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.SwaggerGen;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata.Ecma335;
using System.Threading;
using System.Threading.Tasks;
using VersionInfo=Alvezo.Shared.Modules.ValueObjects.VersionInfo;

namespace Alvezo.Modules.ModuleBuilderInternal
{
	//internal class and public class for class interfaces are interconnected
	internal class InternalModuleBuilder
	{
		private static readonly Type hostType = typeof(IHost);

		/// <summary>
		/// Built once in the constructor from BuildDefaultServices and available before any host
		/// exists, so configuration and loggers can be used while modules are still being added and
		/// initialized.
		/// </summary>
		private readonly ServiceProvider _defaultProvider;
		private readonly ModuleRunType _defaultRunType;
		/// <summary>
		/// Keyed by module type, so each type is held once; InternalAddModuleWithArgs ignores a
		/// repeated type and keeps the first entry with its args.
		/// </summary>
		private readonly Dictionary<Type, InternalModuleInfo> _moduleInfos;
		private readonly ProductVersionInfo _versionInfo;

		/// <summary>
		/// Each queue is created only on its first add; the Call methods check IsValueCreated and
		/// return without work when nothing was ever queued.
		/// </summary>
		private readonly Lazy<List<ModuleOwnedDelegate<IHostConfiguration>>> _configureHostList = new();
		private readonly Lazy<List<ModuleOwnedDelegate<IServiceRegistration>>> _registrationListAsync = new();
		private readonly Lazy<List<ModuleOwnedDelegate<IServiceConfiguration>>> _configurationListAsync = new();
		private readonly Lazy<List<ModuleOwnedDelegate<IValidateApplicationContext>>> _validateList = new();
		/// <summary>
		/// Objects are keyed by the exact type given to AddUserObject and looked up by typeof(T),
		/// so an object added under a concrete type is not found when asked for by an interface it
		/// implements.
		/// </summary>
		private Lazy<Dictionary<Type, object>> _userObjectList = new();

		/// <summary>
		/// Its token is handed to every MainAsync call and is cancelled through
		/// SetCancelTokenForAllTasks when Stop runs.
		/// </summary>
		private readonly ModuleBuilderConfig _moduleBuilderConfig = new();
		private readonly ModuleBuilderConfig _moduleBuilderHostConfig = new();
		/// <summary>
		/// Owner for delegates queued with a null module type, such as those of the default
		/// configuration, and for the host task recorded by SetHostTask; its Type is null.
		/// </summary>
		private readonly InternalModuleInfo _applicationInfo = new(-1, null, int.MinValue);
		public ModuleInitializationMode InitializationMode { get; private set; }
		= ModuleInitializationMode.RunEntryMain;

		/// <summary>
		/// Set by SetInitializationMode and keeps the first non-zero value it receives.
		/// </summary>
		public int ExitCode { get; private set; } = 0;

		#region local Cancel token stuff
		//to document usage only
		internal enum CancelMode
		{
			/// <summary>
			/// Chosen by Stop: only main tasks are awaited when a host lifetime was found and the
			/// host is stopped through it afterwards; host tasks are awaited too when no lifetime
			/// was found.
			/// </summary>
			OnlyMainTasks,
			MainTasksAndHostTasks
		}

		/// <summary>
		/// CallModulesMain adds one Normal entry per started MainAsync and SetHostTask adds the
		/// HostTask entry; Stop and WaitForAllTasks wait on a snapshot of this list.
		/// </summary>
		private readonly RunningTaskList _runningTasks = new();
		#endregion

		/// <summary>
		/// Moves from Initialized to Running in CallModulesMain and to Stopped in
		/// SetModuleStateStopped; neither transition leaves Stopped, so it is final.
		/// </summary>
		private ModuleState _state = ModuleState.Initialized;

		/// <summary>
		/// Reads the default JSON configuration files and registers configuration, options, logging
		/// and IDefaultLogger, from which the constructor builds _defaultProvider.
		/// </summary>
		private ServiceCollection BuildDefaultServices()
		{
			var configBuilder = new ConfigurationBuilder();
			configBuilder.AddDefaultJsonConfigurations(null);
			var cfg = configBuilder.Build();

			var defServices = new ServiceCollection();
			// The IDefaultLogger registered below receives GetUserObjectOrDefault<ILoggerFactory>
			// as a delegate rather than its current result, so a factory added later with
			// AddUserObject is still found when the delegate is called.
			defServices.AddSingleton<IConfiguration>(cfg).AddOptions().AddLogging(l => l.AddConfiguration(cfg));
			//make logging available for all
			DefaultLoggerRegistration.RegisterLogger(cfg, defServices);
			//now defServices is ready to use
			defServices.AddSingleton<IDefaultLogger>(s => new NoFrameworkDefaultLogger(s.GetRequiredService<ILoggerFactory>(), GetUserObjectOrDefault<ILoggerFactory>));

			return defServices;
		}

		/// <summary>
		/// Registers under typeof(T); Dictionary.Add throws ArgumentException if an object is
		/// already stored for that type, so each type can be registered once.
		/// </summary>
		public InternalModuleBuilder AddUserObject<T>(T o) where T : class
		{
			_userObjectList.Value.Add(typeof(T), o);
			return this;
		}

		/// <summary>
		/// Same as the generic overload but keyed by the given Type, so an object can be registered
		/// under a type known only at run time.
		/// </summary>
		public InternalModuleBuilder AddUserObject(Type t, object o)
		{
			_userObjectList.Value.Add(t, o);
			return this;
		}

		/// <summary>
		/// Returns default both when nothing was ever added, in which case the lazy dictionary is
		/// not even created, and when the type is absent.
		/// </summary>
		public T? GetUserObjectOrDefault<T>()
		{
			if (!_userObjectList.IsValueCreated) return default;
			if (_userObjectList.Value.TryGetValue(typeof(T), out var c)) return (T)c;
			return default;
		}

		/// <summary>
		/// Unlike GetUserObjectOrDefault, a missing type is an error: it throws
		/// NullReferenceException naming the requested type.
		/// </summary>
		public T GetUserObject<T>()
		{
			if (_userObjectList.IsValueCreated)
				if (_userObjectList.Value.ContainsKey(typeof(T)))
				{
					var c = _userObjectList.Value[typeof(T)]!;
					return (T)c;
				}

			throw new NullReferenceException($"User object of type [{typeof(T)}] not found");
		}

		/// <summary>
		/// Stamped onto each delegate by the Add* methods at the moment of the call.
		/// RegisterServices and ConfigureServices set it first, while CallParseCommandLine and
		/// CallModuleInitializationMethod set it to the current module's value so delegates queued
		/// from inside that module's static methods sort with that module.
		/// </summary>
		public int PriorityRegConf { get; set; }

		public IApplicationRunnerFactory? RunnerFactory { get; internal set; }
		public IOverrideApplicationRunnerFactory? OverrideRunnerFactory { get; internal set; }
		/// <summary>
		/// Null stands for the application itself; a type that was never added gets a fresh unknown
		/// info that is not stored in _moduleInfos.
		/// </summary>
		private InternalModuleInfo GetModuleInfoByType(Type? type)
		{
			if (type == null) return _applicationInfo;
			if (_moduleInfos.TryGetValue(type, out var info)) return info;
			return InternalModuleInfo.CreateUnknown(type);
		}

		public void AddConfigureServices(Type? moduleType, Action<IServiceConfiguration> configuration)
		{
			_configurationListAsync.Value.Add(new ModuleOwnedDelegate<IServiceConfiguration>(GetModuleInfoByType(moduleType), configuration, PriorityRegConf));
		}

		public void AddRegisterServices(Type? moduleType, Action<IServiceRegistration> registration)
		{
			_registrationListAsync.Value.Add(new ModuleOwnedDelegate<IServiceRegistration>(GetModuleInfoByType(moduleType), registration, PriorityRegConf));
		}

		public void AddConfigureHost(Type? moduleType, Action<IHostConfiguration> configuration)
		{
			_configureHostList.Value.Add(new ModuleOwnedDelegate<IHostConfiguration>(GetModuleInfoByType(moduleType), configuration, PriorityRegConf));
		}

		/// <summary>
		/// The mode always takes the latest value, but programExitCode replaces only a zero
		/// ExitCode: calls with 3 and then 5 leave ExitCode at 3.
		/// </summary>
		public void SetInitializationMode(ModuleInitializationMode mode, int programExitCode = 0)
		{
			InitializationMode = mode;
			if (ExitCode == 0) ExitCode = programExitCode;
		}

		/// <summary>
		/// One InternalRequestPipelineBuilder collects what every configuration delegate adds, each
		/// through a RequestPipelineBuilder tagged with that delegate's owner, and is applied to
		/// app once at the end, even when no delegate was queued.
		/// </summary>
		public void CallServiceConfigurationFunctions(IApplicationBuilder app, IWebHostEnvironment env)
		{
			var pipelineBuilder = new InternalRequestPipelineBuilder();
			if (_configurationListAsync.IsValueCreated)
			{
				// OrderBy is a stable sort, so delegates with equal priority run in the order they
				// were added; ToList takes a snapshot, so a delegate queued while this loop runs
				// is not called in this pass.
				var list = _configurationListAsync.Value.OrderBy(e => e.Priority).ToList();
				foreach (var entry in list)
				{
					entry.Invoke(new ServiceConfiguration(app, env, new RequestPipelineBuilder(pipelineBuilder, entry.ModuleInfo)));
				}
			}
			pipelineBuilder.Apply(app);
		}

		/// <summary>
		/// Runs the queued registration delegates, lowest priority value first, all against the
		/// same serviceRegistration.
		/// </summary>
		public void CallServiceRegistrationFunctions(IServiceRegistration serviceRegistration)
		{
			if (!_registrationListAsync.IsValueCreated) return;
			var list = _registrationListAsync.Value.OrderBy(e => e.Priority).ToList();
			foreach (var entry in list) entry.Invoke(serviceRegistration);
		}

		/// <summary>
		/// Same ordering and snapshot rules as the registration delegates, applied to the host
		/// configuration.
		/// </summary>
		internal void CallConfigureHostFunctions(IHostConfiguration hostConfiguration)
		{
			if (!_configureHostList.IsValueCreated) return;
			var list = _configureHostList.Value.OrderBy(e => e.Priority).ToList();
			foreach (var entry in list) entry.Invoke(hostConfiguration);
		}

		/// <summary>
		/// Resolves from the constructor's default provider, not the host's, and throws if T is not
		/// registered there.
		/// </summary>
		public T GetRequiredDefaultInterface<T>() => (T)_defaultProvider.GetRequiredService(typeof(T));

		/// <summary>
		/// Each call returns a new proxy bound to this builder and to the given module type.
		/// </summary>
		public IModuleInitialization GetInitializationProxy(Type? moduleType) => new ModuleInitializationProxy(this, moduleType);

		public IEnumerable<Exception> GetApplicationConfigureErrors() => _applicationInfo.ConfigureErrors;

		/// <summary>
		/// ToList copies the matching infos, so callers get a snapshot that later AddModule calls
		/// do not change.
		/// </summary>
		internal IEnumerable<InternalModuleInfo> GetSystemModuleInfos() => _moduleInfos.Values.Where(e => e.IsSystemModule()).ToList();

		internal IEnumerable<RunningTaskEntry> GetSystemModuleRunningTasks() => _runningTasks.GetCurrentList().Where(e => e.ModuleInfo.IsSystemModule()).ToList();

		internal void AddValidateApplication(Type? moduleType, Action<IValidateApplicationContext> validate)
		{
			_validateList.Value.Add(new ModuleOwnedDelegate<IValidateApplicationContext>(GetModuleInfoByType(moduleType), validate, PriorityRegConf));
		}

		/// <summary>
		/// Each delegate gets a context that the provider builds for the delegate's owning module,
		/// in ascending priority order.
		/// </summary>
		internal void CallValidateApplicationFunctions(IValidateApplicationContextProvider provider)
		{
			if (!_validateList.IsValueCreated) return;
			var list = _validateList.Value.OrderBy(e => e.Priority).ToList();
			foreach (var entry in list)
			{
				var context = provider.GetContext(entry.ModuleInfo);
				entry.Invoke(context);
			}
		}

		internal IEnumerable<Type> EnumerateModules() => _moduleInfos.Keys;

		/// <summary>
		/// _defaultProvider is built before anything that logs, AddModule included. A given default
		/// configuration type is instantiated here, and the delegates it queues are owned by the
		/// application info.
		/// </summary>
		public InternalModuleBuilder(ProductVersionInfo versionInfo, Type? defaultConfigurationType, ModuleRunType defaultRunType = ModuleRunType.Unspecified)
		{
			_defaultRunType = defaultRunType;
			_moduleInfos = new Dictionary<Type, InternalModuleInfo>();
			_versionInfo = versionInfo;
			_defaultProvider = BuildDefaultServices().BuildServiceProvider();
		
			if (defaultConfigurationType != null)
			{
				AddDefaultConfiguration(defaultConfigurationType, versionInfo);
			}
		}

		/// <summary>
		/// Finds only modules added through AddModule; the application info and unknown infos are
		/// never in the dictionary.
		/// </summary>
		public bool TryGetModuleInfo<T>([NotNullWhen(true)] out InternalModuleInfo? info) where T : IMainBase => _moduleInfos.TryGetValue(typeof(T), out info);

		/// <summary>
		/// Activator.CreateInstance needs a public parameterless constructor. Synchronous and
		/// asynchronous configuration and registration implementations are queued with Last
		/// priority, and the asynchronous registration is wrapped in a delegate that blocks on its
		/// task. AddConfigureHost takes whatever PriorityRegConf holds at that moment, which the
		/// preceding calls may already have set to Last. Version info is passed on at once, and
		/// only when one is given.
		/// </summary>
		private void AddDefaultConfiguration(Type defaultConfigurationType, ProductVersionInfo? versionInfo = null)
		{
			var obj = Activator.CreateInstance(defaultConfigurationType);
			if (obj is IModuleServiceConfiguration m) ConfigureServices(null, m.ConfigureServices, PriorityModuleRegisterConfig.Last);
			if (obj is IModuleServiceRegistration r) RegisterServices(null, r.RegisterServices, PriorityModuleRegisterConfig.Last);
			if (obj is IModuleHostConfiguration h) AddConfigureHost(null, h.ConfigureHost);

			if (obj is IModuleServiceConfigurationAsync ma) ConfigureServices(null, ma.ConfigureServices, PriorityModuleRegisterConfig.Last);
			if (obj is IModuleServiceRegistrationAsync ra) RegisterServices(null, s => ra.RegisterServices(s).GetAwaiter().GetResult(), PriorityModuleRegisterConfig.Last);
			if (versionInfo is not null && obj is IVersionConfiguration c) c.Set(versionInfo);
		}

		#region create WebApplicationBuilder
		/// <summary>
		/// Builds the web application builder from the resolved application name, content root and
		/// arguments, then adds the default JSON files and environment variables; a source added
		/// later overrides earlier ones for the same key, so environment variables win over JSON
		/// values.
		/// </summary>
		private static WebApplicationBuilder CreateWebHostBuilder(string? entryAssemblyName)
		{
			var mainAssemblyName = GetValidMainAssemblyName(entryAssemblyName);
			var rootDir = GetValidContentRootDir();

			var webAppOptions = CreateWebApplicationOptions(mainAssemblyName, rootDir);

			var builder = WebApplication.CreateBuilder(webAppOptions);
			builder.Configuration.AddDefaultJsonConfigurations(null);
			builder.Configuration.AddEnvironmentVariables();
			return builder;
		}

		private static WebApplicationOptions CreateWebApplicationOptions(string mainAssemblyName, string rootDir)
		{
			// Environment.GetCommandLineArgs returns the program path as its first element, which
			// Skip(1) drops so only the user arguments reach the builder.
			var webAppOptions = new WebApplicationOptions()
			{ ContentRootPath = rootDir, Args = Environment.GetCommandLineArgs().Skip(1).ToArray(), ApplicationName = mainAssemblyName };
			return webAppOptions;
		}

		/// <summary>
		/// AppContext.BaseDirectory is used when it is set; a null or empty value falls back to the
		/// process's current directory.
		/// </summary>
		private static string GetValidContentRootDir()
		{
			var baseDir = AppContext.BaseDirectory;
			if (string.IsNullOrEmpty(baseDir)) baseDir = Directory.GetCurrentDirectory();
			return baseDir;
		}

		/// <summary>
		/// A given name is used unchanged. Otherwise the manifest module file name of the entry
		/// assembly, or of the executing assembly when there is none, is used without its
		/// extension, so "MyApp.dll" gives "MyApp".
		/// </summary>
		private static string GetValidMainAssemblyName(string? entryAssemblyName)
		{
			string mainAssemblyName = entryAssemblyName!;
			if (mainAssemblyName == null)
			{
				var assembly = Assembly.GetEntryAssembly();
				if (assembly == null)
				{
					assembly = Assembly.GetExecutingAssembly();
					if (assembly == null)
						throw new ArgumentNullException(
							"Cannot create web host builder - entry and executing assembly not defined");
				}

				mainAssemblyName = Path.GetFileNameWithoutExtension(assembly.ManifestModule.Name);
			}

			return mainAssemblyName;
		}
		#endregion create WebApplicationBuilder

		#region create Console host builder
		/// <summary>
		/// Returns the generic host's default builder without further changes.
		/// </summary>
		private static IHostBuilder CreateConsoleHostBuilder()
		{
			var builder = Host.CreateDefaultBuilder();
			return builder;
		}
		#endregion create Console host builder

		/// <summary>
		/// Defaults to DefaultConfigurationConsole and fixes the run type to NormalConsole.
		/// </summary>
		public static InternalModuleBuilder CreateConsoleWithoutWeb(ProductVersionInfo versionInfo, Type? defaultConfigurationType = null, string? entryAssemblyName = null)
		{
			defaultConfigurationType ??= typeof(DefaultConfigurationConsole);
			return new InternalModuleBuilder(versionInfo, defaultConfigurationType, ModuleRunType.NormalConsole);
		}

		/// <summary>
		/// Always fails: the message is written to standard error and then thrown, so no builder is
		/// returned.
		/// </summary>
		[Obsolete("ModuleBuilder.Create is obsolete now - use our default CreateDefaultWeb or in some cases CreateConsoleWithoutWeb")]
		public static InternalModuleBuilder Create(Type? defaultConfigurationType = null, ProductVersionInfo? versionInfo = null)
		{
			var text = "ModuleBuilder.Create is obsolete now - use our default CreateDefaultWeb or in some cases CreateConsoleWithoutWeb";
			Console.Error.WriteLine(text);
			throw new Exception(text);
		}

		/// <summary>
		/// Like CreateConsoleWithoutWeb, but the default configuration type is DefaultConfiguration
		/// and the run type is WithWebHost.
		/// </summary>
		public static InternalModuleBuilder CreateDefaultWeb(ProductVersionInfo versionInfo, Type? defaultConfigurationType = null, string? entryAssemblyName = null)
		{
			defaultConfigurationType ??= typeof(DefaultConfiguration);
			return new InternalModuleBuilder(versionInfo, defaultConfigurationType, ModuleRunType.WithWebHost);
		}

		public InternalModuleBuilder AddModule<T>() where T : IMainBase
		{
			return InternalAddModuleWithArgs<T>();
		}

		/// <summary>
		/// Priorities are read from the module's attribute first. A type already present is logged
		/// and ignored, so the args of a second AddModule call for the same type are dropped.
		/// </summary>
		private InternalModuleBuilder InternalAddModuleWithArgs<T>(object[]? args=null) where T : IMainBase
		{
			SearchPriorityValues<T>(out var prio, out var prioRegConf);
			var logger = GetUninitializedDefaultLogger();
			var t = typeof(T);
			if (_moduleInfos.ContainsKey(t))
			{
				logger.LogTrace("The module {type} is already added. This will be ignored.", t);
				return this;
			}
			
			_moduleInfos.Add(typeof(T), new InternalModuleInfo(prio, t, prioRegConf, args));
			logger.LogTrace("Module {type} added with args: {args}", t,args);
			return this;
		}
		public InternalModuleBuilder AddModule<T>(params object[] args) where T : IMainBase
		{
			return InternalAddModuleWithArgs<T>(args);
		}

		/// <summary>
		/// Starts from ModulePriorityAttribute.Default and reads the attribute's constructor
		/// arguments from metadata without creating the attribute. Only an attribute of exactly
		/// this type counts, and only with two constructor arguments; each argument replaces its
		/// default only if it is an int.
		/// </summary>
		public static void SearchPriorityValues<T>(out int priority, out int priorityRegConfig) where T : IMainBase
		{
			priority = (int)ModulePriorityAttribute.Default.Item1;
			priorityRegConfig = (int)ModulePriorityAttribute.Default.Item2;
			var a = typeof(T).CustomAttributes.Where(a => a.AttributeType.Equals(typeof(ModulePriorityAttribute))).FirstOrDefault();
			if (a == null) return;
			if (a.ConstructorArguments.Count != 2) return;
			if (a.ConstructorArguments[0].Value is int initPriority) priority = initPriority;
			if (a.ConstructorArguments[1].Value is int registerConfigPriority) priorityRegConfig = registerConfigPriority;
		}

		/// <summary>
		/// Setting PriorityRegConf before queueing is what gives the delegate prio; the value stays
		/// set afterwards and applies to later Add* calls until it is changed.
		/// </summary>
		public InternalModuleBuilder RegisterServices(Type? moduleType, Action<IServiceRegistration> registration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal)
		{
			PriorityRegConf = (int)prio;
			AddRegisterServices(moduleType, registration);
			return this;
		}

		public InternalModuleBuilder ConfigureServices(Type? moduleType, Action<IServiceConfiguration> configuration, PriorityModuleRegisterConfig prio = PriorityModuleRegisterConfig.Normal)
		{
			PriorityRegConf = (int)prio;
			AddConfigureServices(moduleType, configuration);
			return this;
		}

		private ModuleBuilderConfig GetHostConfig() => _moduleBuilderHostConfig;

		/// <summary>
		/// Completes only after the initialization wait and after NotifyServiceProviderReady has
		/// supplied the provider; throws if the modules stopped meanwhile or the stored provider is
		/// null.
		/// </summary>
		public async Task<IServiceProvider> GetServiceProviderAsync()
		{
			await WaitTillInitializedAsync();
			await _provider.Task;
			if (_state == ModuleState.Stopped) throw new InvalidOperationException("Modules already stopped");
			if (_serviceProvider == null) throw new NullReferenceException("Service provider not set appropriately");
			return _serviceProvider;
		}

		#region customBuild stuff
		/// <summary>
		/// Completed by NotifyServiceProviderReady. RunContinuationsAsynchronously keeps awaiting
		/// code from running inline on the thread that completes the source, here and for the
		/// lifecycle sources below.
		/// </summary>
		private readonly TaskCompletionSource<IServiceProvider> _provider = new(TaskCreationOptions.RunContinuationsAsynchronously);
		private IServiceProvider? _serviceProvider = null;
		#endregion

		/// <summary>
		/// Lifecycle signals for initialization, start of system modules, start of all modules, a
		/// stop request and the final stop. Normal paths complete them with Try methods, and
		/// SetTerminationException faults whichever are not yet completed.
		/// </summary>
		private readonly TaskCompletionSource _initialized = new(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly TaskCompletionSource _systemModulesStarted = new(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly TaskCompletionSource _started = new(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly TaskCompletionSource _stopRequested = new(TaskCreationOptions.RunContinuationsAsynchronously);
		private readonly TaskCompletionSource _stopped = new(TaskCreationOptions.RunContinuationsAsynchronously);

		/// <summary>
		/// Cached so every caller of WaitTillInitializedAsync shares one wait, and an
		/// initialization error is logged once.
		/// </summary>
		private Task? _initializationWaitHandle;

		/// <summary>
		/// Wait till initialized
		/// </summary>
		/// <returns></returns>
		public Task WaitTillInitializedAsync()
		{
			// After a stop the stop task is returned instead, so waiting for initialization then
			// ends at once, or faults if the stop task was faulted.
			var stop = _stopped.Task;
			return stop.IsCompleted ? stop : _initializationWaitHandle ??= WaitTillInitializedInternalAsync();
		}
		/// <summary>
		/// An intentional TerminateEarlyException is logged and swallowed, so the wait completes
		/// normally; any other failure is logged and rethrown to every waiter of the shared task.
		/// </summary>
		public async Task WaitTillInitializedInternalAsync()
		{
			var logger = GetUninitializedDefaultLogger();
			try { await _initialized.Task; }
			catch (TerminateEarlyException terminateEx) { logger.LogError("Application terminated at initialization. Reason: {message}", terminateEx.Message); }
			catch (Exception ex)
			{
				logger.LogError(ex, "One or more errors occurred during initialization");
				throw;
			}
		}

		public Task WaitForAllModulesStartedAsync() => _started.Task;

		/// <summary>
		/// Only the initialization wait sees an intentional termination, which it logs and completes
		/// normally; the other lifecycle tasks end through the runner's normal stop.
		/// </summary>
		internal void TerminateEarlyIntentional(TerminateEarlyException reason) => _initialized.TrySetException(reason);
		/// <summary>
		/// A fatal error faults every lifecycle task, unlike the intentional path, which touches
		/// only initialization.
		/// </summary>
		internal void TerminateEarlyFatalError(Exception ex) => SetTerminationException(ex);
		private void SetTerminationException(Exception ex)
		{
			_initialized.TrySetException(ex);
			_started.TrySetException(ex);
			_systemModulesStarted.TrySetException(ex);
			_stopRequested.TrySetException(ex);
			_stopped.TrySetException(ex);
		}

		/// <summary>
		/// Without product info VersionInfo.Default is used; otherwise name, version text and
		/// description come from the product info, and VersionTools reads the file version.
		/// </summary>
		private VersionInfo GetModuleSharedVersionInfo() => _versionInfo is null ? VersionInfo.Default :
				new VersionInfo(
					_versionInfo.Product.Name,
					_versionInfo.ProductVersionText,
					VersionTools.FileVersionFromFile(),
					_versionInfo.Description.Info
					);


		#region stopping states
		/// <summary>
		/// Initialized and Running both become Stopped. The initialization task is completed too,
		/// so code still waiting for initialization is released. Returns the state after the
		/// change.
		/// </summary>
		internal ModuleState SetModuleStateStopped()
		{
			_state = _state switch
			{
				ModuleState.Initialized => ModuleState.Stopped,
				ModuleState.Running => ModuleState.Stopped,
				_ => _state,
			};
			_stopped.TrySetResult();
			_initialized.TrySetResult();
			return _state;
		}
		#endregion

		#region run states
		/// <summary>
		/// Only Initialized becomes Running, so a call after a stop leaves Stopped in place; both
		/// start signals are completed in every case.
		/// </summary>
		private void SetModuleStateRunning()
		{
			_state = _state switch
			{
				ModuleState.Initialized => ModuleState.Running,
				_ => _state,
			};
			_systemModulesStarted.TrySetResult();
			_started.TrySetResult();
		}
		#endregion

		/// <summary>
		/// Throws ModuleStateException for Running and Stopped alike.
		/// </summary>
		private void ThrowIfModuleStateIsNotInitialized()
		{
			if (_state != ModuleState.Initialized) throw new ModuleStateException("Module already running");
		}

		/// <summary>
		/// SetResult, unlike the Try methods used elsewhere, throws if initialization was already
		/// completed or faulted, for example by an early termination or a stop, so this call has to
		/// come before those.
		/// </summary>
		internal void SetModuleStateInitialized()
		{
			var logger = GetUninitializedDefaultLogger();
			logger.LogTrace("Module framework initialized - waiting now for all module tasks to complete");

			var aggregatedExceptions = _moduleInfos.Values.Select(e => e.InitializationError).Where(e => e != null).Cast<Exception>().ToArray();
			_initialized.SetResult(); //wait till webbuilder created
		}

		/// <summary>
		/// Waits for every tracked task, the host task included, with no cancellation.
		/// </summary>
		internal Task WaitForAllTasks() => WaitForAllMainMethods(default, _runningTasks);

		private Task WaitForAllMainMethods(CancellationToken cancellationToken, RunningTaskList runningTaskList)
		{
			var runningTasks = runningTaskList.GetCurrentList();
			var listOfTasks = runningTasks.Select(x => x.RunningTask);

			return WaitForAllSafe(cancellationToken, listOfTasks);
		}

		/// <summary>
		/// Each task is wrapped so its exception is written to the trace instead of faulting the
		/// combined task, and WhenAll then yields the original tasks. Cancelling the token ends
		/// only the wait, not the tasks. An empty list completes at once.
		/// </summary>
		private static Task<Task[]> WaitForAllSafe(CancellationToken cancellationToken, IEnumerable<Task> list)
		{
			var list2 = list.Select<Task, Task<Task>>(async t =>
			{
				try { await t; }
				catch (Exception ex) { Trace.TraceError("Exception in background task: {0}", ex); }
				return t;
			});
			var all = Task.WhenAll(list2).WaitAsync(cancellationToken);
			return all;
		}

		/// <summary>
		/// Same as WaitForAllMainMethods but leaves out HostTask entries; Stop uses it when a host
		/// lifetime was found, because the host is asked to stop afterwards.
		/// </summary>
		private async Task WaitForAllMainMethodsWithoutHost(CancellationToken cancellationToken, RunningTaskList runningTaskList)
		{
			var runningTasks = runningTaskList.GetCurrentList();
			var listOfTasks = runningTasks.Where(t => t.TaskType != TaskType.HostTask).Select(x => x.RunningTask);
			await WaitForAllSafe(cancellationToken, listOfTasks);
		}

		/// <summary>
		/// Stops all modules with our normal CancellationToken (no timeout)
		/// </summary>
		/// <returns></returns>
		public async Task Stop(CancellationToken cancellationToken)
		{
			if (_state == ModuleState.Stopped) return;
			IHostApplicationLifetime? hostLifeTime = null;
			try
			{
				// Any failure here, including the stopped-state exception from
				// GetServiceProviderAsync, is swallowed and leaves hostLifeTime null, which makes
				// the wait below include the host task.
				var provider = await GetServiceProviderAsync();
				hostLifeTime = provider.GetRequiredService<IHostApplicationLifetime>();
			}
			catch { }
			var mode = hostLifeTime != null ?
				CancelMode.OnlyMainTasks
				: CancelMode.MainTasksAndHostTasks;
			await SetCancellationTokenForAllTasksAndWait(mode, cancellationToken);

			try
			{
				// StopApplication is called only while the host has not yet reported
				// ApplicationStopped; errors are ignored so the rest of the stop sequence still
				// runs.
				if (hostLifeTime?.ApplicationStopped.IsCancellationRequested == false)
					hostLifeTime?.StopApplication();
			}
			catch { }

			_stopRequested.TrySetResult();
			// Returns only once SetModuleStateStopped completes the stop task, or throws
			// OperationCanceledException if cancellationToken is cancelled first.
			await _stopped.Task.WaitAsync(cancellationToken);
		}

		/// <summary>
		/// The shared token is cancelled before waiting, so running MainAsync tasks receive the
		/// request and can finish.
		/// </summary>
		private async Task SetCancellationTokenForAllTasksAndWait(CancelMode mode, CancellationToken cancellationToken)
		{
			_moduleBuilderConfig.SetCancelTokenForAllTasks();
			if (mode == CancelMode.MainTasksAndHostTasks)
			{
				await WaitForAllMainMethods(cancellationToken, _runningTasks);
			}
			else
			{
				await WaitForAllMainMethodsWithoutHost(cancellationToken, _runningTasks);
			}
		}

		/// <summary>
		/// Only RunEntryMain runs the queued registration delegates; other modes register nothing
		/// here.
		/// </summary>
		internal void ServiceInitialization(IServiceRegistration serviceRegistration)
		{
			switch (InitializationMode)
			{
				case ModuleInitializationMode.RunEntryMain: CallGlobalRegistrationFunctions(serviceRegistration); break;
				default: break;
			}
		}

		private ILogger<InternalModuleBuilder> GetUninitializedDefaultLogger() => this.GetRequiredDefaultInterface<IDefaultLogger>().GetUninitializedFrameworkLogger<InternalModuleBuilder>();
		/// <summary>
		/// Calls each module's ParseCommandLine in PrioModuleInit order with that module's
		/// initialization proxy and turns the results into one overall result. A module that throws
		/// has the exception recorded while the remaining modules are still asked.
		/// </summary>
		public async Task<CommandLineParseResult> CallParseCommandLine()
		{
			var versionInfo = GetModuleSharedVersionInfo();
			// Stored under VersionInfo. Because AddUserObject refuses a second entry for a type,
			// this method can run only once per builder.
			this.AddUserObject(versionInfo);
			var logger = GetUninitializedDefaultLogger();
			logger.LogTrace("Parsing command line");
			var localList = _moduleInfos.Values.OrderBy(e => e.PrioModuleInit).ToList();
			var returnResult = CommandLineParseResult.NotDefined;
            //this foreach - but we are terminatign long procedure on first terminate
			foreach (var info in localList)
			{
				try
				{
					logger.LogTrace("Checking module {type} for command line function", info.Type);
					PriorityRegConf = info.PriorityRegConf; //needed for service registration within IVersionConfiguration
					// GetMethod by name alone finds public methods, static or instance, but Invoke
					// with a null target below works only for a static one.
					var methodFound = info.Type?.GetMethod(nameof(IMainBase.ParseCommandLine));
					if (methodFound == null)
					{
						//intentional continue because of search for all classes
						continue;
					}
					logger.LogTrace("Command line function found in module {type} prio: {prio}", info.Type, info.PrioModuleInit);
					var returnValue = methodFound.Invoke(null, new object?[] { GetInitializationProxy(info.Type) });
					var result = await GetResult(returnValue);
					logger.LogTrace("Command line function module {type} returned {result}", info.Type, result);
					// Abort and Quit stop the loop at once and skip the remaining modules.
					// QuitAfterOtherCalls lets later modules still parse, but it turns the overall
					// result into Quit. For example, results NotDefined, QuitAfterOtherCalls,
					// NotDefined end as Quit after all three modules have run.
					switch (result)
					{
						case CommandLineParseResult.Abort:
						case CommandLineParseResult.Quit:
							logger.LogTrace("Command line function module {type} leaves immediately with code {result}", info.Type, result);
							TerminateEarlyIntentional(new CommandLineQuitImmediatelyException(result));
							return result;
						case CommandLineParseResult.QuitAfterOtherCalls:
							logger.LogTrace("Command line function module {type} leave after other calls", info.Type);
							returnResult = CommandLineParseResult.Quit;
							break;
						case CommandLineParseResult.NotDefined:
						default:
							continue;
					}
				}
				catch (Exception ex)
				{
					// The exception, including one thrown inside ParseCommandLine and wrapped by
					// Invoke, becomes the module's InitializationError; later modules still run,
					// and CreateModules and CallModulesMain skip this one.
					logger.LogError(ex, "Error during command line parsing");
					info.InitializationError = ex;
				}
			}

			// A QuitAfterOtherCalls seen during the loop arrives here as Quit, so the intentional
			// termination is signalled only after every module has parsed.
			if (returnResult == CommandLineParseResult.Quit || returnResult == CommandLineParseResult.Abort) TerminateEarlyIntentional(new CommandLineQuitImmediatelyException(returnResult));
			return returnResult;
		}

		/// <summary>
		/// Succeeds only if exactly one running entry belongs to T; none or several give false with
		/// a completed task.
		/// </summary>
		public bool TryGetRunningTask<T>(out Task task) where T : IMainBase
		{
			var moduleType = typeof(T);
			var list = _runningTasks.GetCurrentList().Where(x => x.ModuleInfo.Type == moduleType).ToArray();
			if (list.Length == 1)
			{
				var single = list.Single();
				task = single.RunningTask;
				return true;
			}
			task = Task.CompletedTask;
			return false;
		}

		/// <summary>
		/// Same rule for the HostTask entry added by SetHostTask: exactly one is required.
		/// </summary>
		public bool TryGetHostTask(out Task task)
		{
			var list = _runningTasks.GetCurrentList().Where(r => r.TaskType == TaskType.HostTask).ToArray();
			if (list.Length == 1)
			{
				var single = list.Single();
				task = single.RunningTask;
				return true;
			}
			task = Task.CompletedTask;
			return false;
		}

		/// <summary>
		/// Null, and any value that is neither a CommandLineParseResult nor a
		/// Task&lt;CommandLineParseResult&gt;, counts as Abort; a void ParseCommandLine returns
		/// null from Invoke and so ends the loop.
		/// </summary>
		private static async Task<CommandLineParseResult> GetResult(object? o)
		{
			if (o == null) return CommandLineParseResult.Abort;
			if (o is Task<CommandLineParseResult> asyncTask) return await asyncTask;
			return o is CommandLineParseResult result ? result : CommandLineParseResult.Abort;
		}

		/// <summary>
		/// Calls each module's public static InitializeModule in PrioModuleInit order. The proxy is
		/// always passed first and later parameters are filled from the args given to AddModule.
		/// Failures are stored per module and the loop goes on.
		/// </summary>
		internal async Task CallModuleInitializationMethod()
		{
			var logger = GetUninitializedDefaultLogger();
			logger.LogTrace("Calling module initialization");
			var localList = _moduleInfos.Values.OrderBy(e => e.PrioModuleInit);
			foreach (var info in localList)
			{
				try
				{
                    logger.LogTrace("Checking module {module} prio: {prio} for init method", info.Type, info.PrioModuleInit);
                    PriorityRegConf = info.PriorityRegConf;
                    var methods = info.Type?.GetMethods(BindingFlags.Static | BindingFlags.Public)
                    .Where(m => m.Name == nameof(IMainBase.InitializeModule))
                    .ToArray();
                    if (methods == null || methods.Length == 0) continue;
                    // Overloads with this name are rejected when there is more than one; the outer
                    // catch records the exception as the module's error.
                    if (methods.Length > 1) throw new MethodAccessException($"Multiple InitializeModule methods found: module: {info.Type}");
                    var methodFound = methods.First();

                    var methodParams = methodFound.GetParameters();
                    var argsList = new List<object?>();
                    argsList.Add(GetInitializationProxy(info.Type));

                    // Extra parameters are matched only when the module was added with args;
                    // otherwise every extra parameter ends up null.
                    if (methodParams.Length > 1 && info.Args != null)
                    {
                        for (var i = 1; i < methodParams.Length; i++)
                        {
                            var paramType = methodParams[i].ParameterType;
                            logger.LogTrace("Processing parameter {paramType}", paramType);

                            // The first non-null arg is taken that is an instance of the parameter
                            // type, of an array parameter's element type, or of an IEnumerable<T>
                            // parameter's T. The first match always wins, so two parameters of the
                            // same type get the same object. An element match yields the bare
                            // element here, and the pass before Invoke wraps it.
                            var matchingArg = info.Args.FirstOrDefault(arg => arg != null && (paramType.IsInstanceOfType(arg) ||
                                                                 (paramType.IsArray && paramType.GetElementType()!.IsInstanceOfType(arg)) ||
                                                                 (paramType.IsGenericType && paramType.GetGenericTypeDefinition() == typeof(IEnumerable<>) && paramType.GetGenericArguments()[0].IsAssignableFrom(arg.GetType()))));

                            // Fallback search by element type, which wraps a found instance into a
                            // one-element array or List<T>.
                            if (matchingArg == null)
                            {
                                if (paramType.IsArray)
                                {
                                    var elementType = paramType.GetElementType();
                                    if (elementType == null) throw new InvalidOperationException("Internal module builder cannot get array element type");

                                    // Collect all args of elementType
                                    var singleInstance = info.Args.FirstOrDefault(arg => arg != null && elementType.IsInstanceOfType(arg));
                                    if (singleInstance != null)
                                    {
                                        var arr = Array.CreateInstance(elementType, 1);
                                        arr.SetValue(singleInstance, 0);
                                        matchingArg = arr;
                                        logger.LogTrace("Wrapped single instance into array {elementType}[]", elementType);
                                    }
                                }
                                else if (paramType.IsGenericType && paramType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                                {
                                    var elementType = paramType.GetGenericArguments()[0];

                                    // Collect all args of elementType
                                    var singleInstance = info.Args.FirstOrDefault(arg => arg != null && elementType.IsInstanceOfType(arg));
                                    if (singleInstance != null)
                                    {
                                        var listType = typeof(List<>).MakeGenericType(elementType);
                                        var list = Activator.CreateInstance(listType) as IList;

                                        if (list == null) throw new InvalidOperationException("Internal module builder cannot create list");
                                        list.Add(singleInstance);
                                        matchingArg = list;
                                        logger.LogTrace("Wrapped single instance into List<{elementType}>", elementType);
                                    }
                                }
                            }

                            if (matchingArg != null)
                            {
                                argsList.Add(matchingArg);
                                logger.LogTrace("Added matching argument: Type {type}", matchingArg.GetType());
                            }
                            else
                            {
                                // The parameter is passed as null so later arguments keep their positions.
                                argsList.Add(null);
                                logger.LogTrace("No matching argument found for parameter {param} in module {module}", paramType, info.Type);
                            }
                        }
                    }

                    while (argsList.Count < methodParams.Length) argsList.Add(null);
                    // argsList now holds one entry per parameter, padded with null. Example: a
                    // parameter IEnumerable<string> with args {"a"} received the bare "a" above
                    // and is wrapped below into a List<string> holding "a"; a string[] parameter
                    // gets a one-element array the same way.
                    var finalArgs = argsList.ToArray();

                    var parameters = methodFound.GetParameters();
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        var pType = parameters[i].ParameterType;
                        if (finalArgs[i] != null && !pType.IsInstanceOfType(finalArgs[i]))
                        {
                            if (pType.IsArray)
                            {
                                var elemType = pType.GetElementType();
                                if (elemType == null) throw new InvalidOperationException("Internal module builder cannot get array element type");
                                if (elemType.IsInstanceOfType(finalArgs[i]))
                                {
                                    var arr = Array.CreateInstance(elemType, 1);
                                    arr.SetValue(finalArgs[i], 0);
                                    finalArgs[i] = arr;
                                    logger.LogTrace("Final wrap of single instance into array {elementType}[] before invoke", elemType);
                                }
                            }
                            else if (pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                            {
                                var elementType = pType.GetGenericArguments()[0];
                                if (elementType.IsInstanceOfType(finalArgs[i]))
                                {
                                    var listType = typeof(List<>).MakeGenericType(elementType);
                                    var list = Activator.CreateInstance(listType) as IList;
                                    if (list == null) throw new InvalidOperationException("Internal module builder cannot create list");
                                    list.Add(finalArgs[i]);
                                    finalArgs[i] = list;
                                    logger.LogTrace("Final wrap of single instance into List<{elementType}> before invoke", elementType);
                                }
                            }
                        }
                        logger.LogTrace("Final Arg {index}: {arg}, Type: {argType}, Expected: {expected}", i, finalArgs[i], finalArgs[i]?.GetType(), pType);
                    }
                    logger.LogTrace("Calling module {module} initialization method - prio: {prio} with {argCount} args", info.Type, info.PrioModuleInit, finalArgs.Length);
                    try
                    {
                        // A null target is used because the method is static, and a returned Task
                        // is awaited, so the next module's initialization starts only after this
                        // one finishes.
                        var result = methodFound.Invoke(null, finalArgs);
                        if (result is Task wait) await wait;
                    }
                    catch (TargetInvocationException invocationException)
                    {
                        // The wrapper from Invoke is unwrapped, so InitializationError holds the
                        // exception thrown by InitializeModule itself.
                        info.InitializationError = invocationException.InnerException;
                        logger.LogError(invocationException, "Exception in {type}.InitializeModule", info.Type);
                    }
                }
                catch (Exception ex)
                {
                    info.InitializationError = ex;
                    logger.LogError(ex, "Exception while initializing module {type}. This is a bug.", info.Type);
                }
            }
        }

		private void CallGlobalRegistrationFunctions(IServiceRegistration serviceRegistration)
		{
			CallServiceRegistrationFunctions(serviceRegistration);
		}

		internal void NotifyServiceProviderReady(IServiceProvider s)
		{
			// The field is set before _provider is completed, so code resumed by the completion
			// reads a set provider; SetResult throws on a second call, so this can run only once.
			Interlocked.Exchange(ref _serviceProvider, s);
			_provider.SetResult(s);
		}

		internal Task WaitForSystemModulesStartedAsync() => _systemModulesStarted.Task;

		internal void SetHostTask(Task task)
		{
			// The host task is recorded under the application info; TryGetHostTask finds it only
			// while it is the single HostTask entry.
			_runningTasks.AddRunningTask(new RunningTaskEntry(GetModuleInfoByType(null), task, TaskType.HostTask));
		}

		/// <summary>
		/// Builds instances in PrioModuleInit order through ActivatorUtilities, which resolves
		/// constructor parameters from provider. Modules with an initialization error or without a
		/// type are skipped, and an exception from a constructor is not caught here.
		/// </summary>
		internal void CreateModules(IServiceProvider provider)
		{
			var localList = _moduleInfos.Values.OrderBy(e => e.PrioModuleInit).ToList();
			foreach (var info in localList)
			{
				if (info.InitializationError != null) continue;
				if (info.Type == null) { continue; } //do not init app - would lead to internal logic error here
				info.Instance = ActivatorUtilities.CreateInstance(provider, info.Type);
			}
		}

		internal void CallModulesMain(IServiceProvider provider)
		{
			var logger = GetUninitializedDefaultLogger();

			var localList = _moduleInfos.Values.OrderBy(e => e.PrioModuleInit).ToList();
			foreach (var info in localList)
			{
				// The system-start signal completes when the loop reaches the first module that is
				// not a system module, so ordering by PrioModuleInit decides which modules were
				// started before it; with only system modules, SetModuleStateRunning completes it
				// after the loop.
				if (!info.IsSystemModule()) _systemModulesStarted.TrySetResult();

				if (info.InitializationError != null) continue;
				if (info.Type == null) continue; //do not init app - would lead to internal logic error here
				try
				{
					// Only instances implementing IMainEntry are started. MainAsync is not
					// awaited: its task is recorded so Stop and WaitForAllTasks can wait for it,
					// and all modules share one cancellation token.
					if (info.Instance is IMainEntry main)
					{
						logger.LogTrace("Calling main entry of module: {module}", info.Instance.GetType().Name);
						var call = main.MainAsync(_moduleBuilderConfig.Token);
						_runningTasks.AddRunningTask(new RunningTaskEntry(info, call, TaskType.Normal));
					}
				}
				catch (Exception ex)
				{
					info.InitializationError = ex;
					logger.LogError(ex, "Error while starting module");
				}
			}
			// Running is set once every MainAsync call has been started, not finished.
			SetModuleStateRunning();
		}

		/// <summary>
		/// Returns the builder it was constructed with on every CreateTestServer call.
		/// </summary>
		private class CreateTestServerWrapper
		{
			private readonly IWebApplicationBuilder _externalTestHost;

			public CreateTestServerWrapper(IWebApplicationBuilder externalTestHost)
			{
				_externalTestHost = externalTestHost;
			}

			public IWebApplicationBuilder CreateTestServer(string? entryAssemblyName = null) => _externalTestHost;
		}
	}
}
