/*
 * Builds and hosts a plugin gateway by adding a fixed set of modules and singleton services to the
 * injected module builder, then runs it until the builder's run task ends. Run starts the builder,
 * waits for four API and UI modules to be added, and then resolves the service provider. It then
 * routes plugin-loader client connect and disconnect events through a bounded channel. A single
 * background loop drains that channel and forwards each event to IGCoreApi in arrival order. The
 * getter methods resolve services from that same provider, and both dispose paths stop the builder
 * before waiting on the run task.
 */
using Alvezo.Apis.MicroUiConfig;
using Alvezo.Apis.RemotePluginManagement;
using Alvezo.Apis.SystemInfoData;
using Alvezo.Metadata.Common;
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.MultiFormat;
using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Feature.Authentication;
using Alvezo.Modules.Feature.Https;
using Alvezo.Modules.Feature.Https.HttpsCommand;
using Alvezo.Modules.Interfaces;
using Alvezo.Modules.MicroUi.DeviceManagerUi;
using Alvezo.Shared.Modules.Attributes;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Infrastructure.InMemory;
using Infrastructure.Shared;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RemotePluginGateway.API;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.Controllers.Modules;
using RemotePluginGateway.Database;
using RemotePluginGateway.Service;
using MeldaTro.Api;
using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway;
using MeldaTro.Gateway.Api;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Metadata;
using MeldaTro.Gateway.Module;
using MeldaTro.Gateway.Service;
using MeldaTro.Metadata;

namespace RemotePluginGateway;

public class Main : IDisposable, IAsyncDisposable
{
	/// <summary>
	/// Pending connect and disconnect calls, capped at 200; when full, the oldest queued call is
	/// discarded, so event handlers never block but a burst of more than 200 events loses the
	/// earliest ones. SingleReader matches the one draining loop started in LinkSelroLixApi.
	/// </summary>
	private readonly System.Threading.Channels.Channel<Func<ValueTask>> _connectEvents =
		System.Threading.Channels.Channel.CreateBounded<Func<ValueTask>>(new System.Threading.Channels.BoundedChannelOptions(200)
		{
			AllowSynchronousContinuations = false,
			SingleWriter = false,
			SingleReader = true,
			FullMode = System.Threading.Channels.BoundedChannelFullMode.DropOldest
		});
	private IModuleBuilder _moduleBuilder;
	/// <summary>
	/// Stays null until Run is called, so WaitTillServiceEnd and Dispose then skip waiting.
	/// </summary>
	private Task? _runTask;

	public Main(IModuleBuilder moduleBuilder, bool testingMode = false)
	{
		// In testing mode the autocert command runs with the temp directory as the current
		// directory, and the previous directory is restored afterwards.
		if (testingMode)
		{
			var currentDir = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(Path.GetTempPath());
			var httpsCommands = new HttpsCommands(logger: null!, fileSystem: null!);
			httpsCommands.ParseCommandLineAndExecuteCommands(new[] { "autocert" });
			Directory.SetCurrentDirectory(currentDir);
		}

		var metadataHub = new InMemoryMetadataHub();
		// Reads appsettings.json next to the executing assembly, or from the current directory if
		// that location has no directory. Environment variables are added later, so they override
		// file values.
		var dynamicConfig = new ConfigurationBuilder()
				.SetBasePath(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory?.FullName ?? Directory.GetCurrentDirectory())
				.AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
				.AddEnvironmentVariables()
				.Build();

		_moduleBuilder = moduleBuilder
				.AddModule<FeatureExceptionHandler>()
				.AddModule<FeatureHttps>()
				.AddModule<GHubGatewayRegistrationModule>()
				.AddModule<FeatureJwtAuthentication>()
				.AddModule<ApiHostModule>()
				.AddModule<PluginGatewayModule.PluginGatewayModuleInit>()
				.AddModule<ApiRemotePluginManagementModule>()
				.AddModule<ApiSystemInfoDataModule>()
				.AddModule<ApiMicroUiConfigModule>()
				.AddModule<MicroUiDeviceManagerUiModule>()
				.AddModule<PluginLoaderFileHostingModule>()
				.AddModule<MeldaTro.Gateway.Metadata.Logging.MetadataLoggerModule>()
				.AddModule<MeldaTro.Gateway.Metadata.Publish.MetadataPublisherModule>()
				.RegisterServices(s =>
				{
					// One hub instance is registered as both sink and source, so metadata written
					// through IMetadataSink is what IMetadataSource readers see.
					s.Services.AddSingleton<IMetadataSink>(metadataHub)
						.AddSingleton<IMetadataSource>(metadataHub)
						.AddSingleton<IMessageBus, InMemoryMessageBus>()
						.AddSingleton<IPluginMessageHandler, PluginMessageHandler>()
						.AddSingleton<IModuleToMediaChannelMap, ModuleToMediaChannelMap>()
						.AddSingleton<IPluginToModuleMap, PluginToModuleMap>()
						.AddSingleton<IPluginToClientMap, PluginToClientMap>()
						.AddSingleton<IServerCommandHandler, ServerCommandHandler>()
						.AddSingleton<IPluginLoaderClientManager, PluginLoaderClientManager>()
						.AddSingleton<IHistoryService, HistoryService>()
						.AddSingleton<ISetupLockService, SetupLockService>()
						.AddSingleton<IMediaChannelService, MediaChannelService>()
						.AddSingleton<IPluginLoaderService, PluginLoaderService>()
						.AddSingleton<IPluginSettingsService, PluginSettingsService>()
						.AddSingleton<IDataService, DataService>()
						.AddSingleton<IModulesService, ModulesService>()
						.AddSingleton<IPluginService, PluginService>()
						.AddSingleton<IPluginSerialProvider, PluginSerialProvider>()
						.AddSingleton<ICommandScheduler, PluginGatewayModule.CommandScheduler>()
						.AddSingleton<IPluginGateway, PluginGateway>()
						;

					s.Services
						.Configure<MicroUiModuleGlobalOptions>(o =>
						{
							o.WwwRootDirPath = Path.Join(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "wwwroot");
						});
					//Add required config to enable the webinterface device-manager-ui in this projekt!
					s.Services.Configure<MicroUiModuleOptions<MicroUiDeviceManagerUiModule>>(o =>
					{
						// Serves the device-manager UI index page at the root route.
						o.IndexHostingRouteTemplates.Add("/");
					});

					s.Services.Configure<MeldaTro.Gateway.Service.MetadataAppenderOptions>(dynamicConfig.GetSection("MetadataAppender"));
					// Because the JSON file is loaded with reloadOnChange, the options monitor can
					// pick up edits to the MetadataAppender section while running.
					s.Services.AddSingleton<IOptionsMonitor<MeldaTro.Gateway.Service.MetadataAppenderOptions>, OptionsMonitor<MeldaTro.Gateway.Service.MetadataAppenderOptions>>();
					s.Services.AddSingleton<MeldaTro.Gateway.Service.ImageMetadataAppenderService>();
				}, (PriorityModuleRegisterConfig)75);
	}

	public async Task Run()
	{
		// Started without awaiting, so the module checks and event wiring below run while the
		// builder is running.
		_runTask = _moduleBuilder.Run();
		// These awaits make sure the modules are present before the service provider is resolved
		// and used.
		await _moduleBuilder.EnsureModuleAdded<ApiRemotePluginManagementModule>();
		await _moduleBuilder.EnsureModuleAdded<ApiSystemInfoDataModule>();
		await _moduleBuilder.EnsureModuleAdded<ApiMicroUiConfigModule>();
		await _moduleBuilder.EnsureModuleAdded<MicroUiDeviceManagerUiModule>();

		var services = await _moduleBuilder.GetServiceProviderAsync();
		var pluginLoaderService = services.GetRequiredService<IPluginLoaderService>();
		// Event wiring happens before awaiting the run task; otherwise it would only occur after
		// shutdown.
		LinkSelroLixApi(services);

		//Wait for run task to end.
		await _runTask;
	}

	private void LinkSelroLixApi(IServiceProvider services)
	{
		var logger = services.GetRequiredService<ILoggerFactory>().CreateLogger("SelroLix.ClientConnectDisconnect");
		var selrolix = services.GetRequiredService<IGCoreApi>();
		var clientManager = services.GetRequiredService<MeldaTro.Api.Interfaces.IPluginLoaderClientManager>();
		// The handlers only enqueue work, so a slow IGCoreApi call never runs on the client
		// manager's raising thread.
		clientManager.OnClientConnected += (client, isReconnect) =>
		{
			PushClientConnected(selrolix, client, isReconnect);
		};
		clientManager.OnClientDisconnected += (client) =>
		{
			PushClientDisconnected(selrolix, client);
		};

		// Runs in the background and is not awaited. The catch logs a failing call and moves on,
		// so one error does not stop later events from being processed.
		_ = Task.Run(async () =>
		{
			await foreach (var action in _connectEvents.Reader.ReadAllAsync())
			{
				try
				{
					await action();
				}
				catch (Exception ex)
				{
					logger.LogError(ex, "Error occured while handling client connect event");
				}
			}
		});
	}

	private void PushClientConnected(IGCoreApi selrolix, MeldaTro.Api.Interfaces.IPluginLoaderClient client, bool isReconnect)
	{
		// The lambda defers GetClientInfo until the loop executes it, so the info reflects the
		// client at processing time rather than at the moment the event was raised.
		_connectEvents.Writer.TryWrite(() =>
			selrolix.ClientConnectedAsync(client.GetClientInfo(), isReconnect)
		);
	}

	private void PushClientDisconnected(IGCoreApi selrolix, MeldaTro.Api.Interfaces.IPluginLoaderClient client)
	{
		// client.Id is likewise read only when the queued call runs.
		_connectEvents.Writer.TryWrite(() =>
			selrolix.ClientDisconnectedAsync(client.Id)
		);
	}

	public void WaitTillServiceEnd()
	{
		// Blocks the calling thread until the run task finishes; if Run was never called, it
		// returns immediately.
		_runTask?.Wait();
	}

	/// <summary>
	/// Generates certificates and installs the client certificate through the same command parser
	/// that testing mode uses for autocert.
	/// </summary>
	public static void CreateCertificates()
	{
		var httpsCommands = new HttpsCommands(logger: null!, fileSystem: null!);
		httpsCommands.ParseCommandLineAndExecuteCommands(["autocert", "autoclientcertinstall"]);
	}

	public void Dispose()
	{
		// Stop is called first so the run task can complete; waiting on it before stopping would
		// block indefinitely.
		_moduleBuilder.Stop().Wait();
		_runTask?.Wait();
		_runTask?.Dispose();
	}

	/// <summary>
	/// Exposes the core <see cref="RemotePluginGateway.API.IPluginGateway"/> instance hosted by this Main type.
	/// </summary>
	public async Task<IPluginGateway> GetPluginGatewayAsync()
	{
		// Each getter awaits the builder's provider, so it can be called before Run finishes
		// starting up.
		var services = await _moduleBuilder.GetServiceProviderAsync();
		return services.GetRequiredService<IPluginGateway>();
	}

	public async Task<ICommandScheduler> GetCommandSchedulerAsync()
	{
		var services = await _moduleBuilder.GetServiceProviderAsync();
		return services.GetRequiredService<ICommandScheduler>();
	}

	public async Task<IDataService> GetDataServiceAsync()
	{
		var services = await _moduleBuilder.GetServiceProviderAsync();
		return services.GetRequiredService<IDataService>();
	}

	public async ValueTask DisposeAsync()
	{
		// Asynchronous counterpart of Dispose: it stops the builder, then awaits the run task if
		// Run was called, without disposing the task.
		await _moduleBuilder.Stop();
		if (_runTask != null)
			await _runTask;
	}
}
