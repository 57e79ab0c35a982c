/*
 * Native entry point that boots the gateway host inside the SelroLix process and routes SelroLix's
 * commands back into it. Startup reads a version-checked parameter struct from a native buffer and
 * builds the module host with SelroLix services and the native command callback. It then starts
 * the host in the background and waits until it is initialized. After that it creates the single
 * bridge instance and starts the plugin gateway. HandleGatewayCommand forwards incoming wire data
 * to the bridge's GatewayCommandExecutor, so Startup must finish first.
 */
global using IntPtr = System.IntPtr;

using MeldaTro.Gateway.Api.SelroLix;
using RemotePluginGateway;
using RemotePluginGateway.API;
using RemotePluginGateway.Messages;
using RemotePluginGateway.Sdk;
using Alvezo.Modules;
using Alvezo.Modules.Interfaces;
using Alvezo.Shared.Modules.Attributes;
using Microsoft.Extensions.Logging;
using MeldaTro.Gateway.SelroLix.Mapping;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Runtime.InteropServices;

namespace MeldaTro.Gateway.SelroLix;

public class SelroLixBridge
{
    private static readonly (int, int, int) ApiVersion = (0, 1, 1);

    /// <summary>
    /// Marshal.PtrToStructure reads this struct in field order, so its layout must match what the
    /// native caller writes into the buffer.
    /// </summary>
    private struct StartupParams
    {
        public int ApiMajor;
        public int ApiMinor;
        public int ApiPatch;
        /// <summary>
        /// Native callback that SelroLixCommandExecutor uses to send commands into SelroLix.
        /// </summary>
        public CommandCallHandler executeSelroLixCommand;
    }

    public static async Task<int> Startup(IntPtr buffer, int len,
        Action<IServiceCollection>? overrideServices = null,
        Action<ModuleBuilder>? overrideModules = null)
    {
        GatewayAssemblyLoadHelper.RegisterResolver();
        var initParams = Marshal.PtrToStructure<StartupParams>(buffer);

        // The major version must match exactly and the caller's minor may not exceed ours, while
        // patch is ignored; for example 0.0.9 and 0.1.7 pass, but 0.2.0 and 1.1.0 throw.
        if (initParams.ApiMajor != ApiVersion.Item1 || initParams.ApiMinor > ApiVersion.Item2)
        {
            throw new InvalidOperationException($"SelroLix<->Gateway API versions are incompatible (SelroLix: {initParams.ApiMajor}.{initParams.ApiMinor}.{initParams.ApiPatch} ; MeldaTro.Gateway.Lib: {ApiVersion.Item1}.{ApiVersion.Item2}.{ApiVersion.Item3}):");
        }

        var builder = ModuleBuilder.CreateDefaultWeb();
        builder
            .AddModule<FeatureSelroLixHostingEnvironment>()
            .AddModule<SelroLixActionsModule>();
        overrideModules?.Invoke(builder);

        builder.RegisterServices(r =>
        {
            r.Services.AddSelroLixApi();
            r.Services
                .AddSingleton<IGCoreCommandExecutor>(s => ActivatorUtilities.CreateInstance<SelroLixCommandExecutor>(s, initParams.executeSelroLixCommand))
                .AddSingleton<GatewaySerialCommandDispatcher>()
                .AddSingleton<IGatewayCommandHandler, GatewayCommandHandler>()
                .AddSingleton<IGCoreInternalMapping, SelroLixInternalMapping>();
        }, PriorityModuleRegisterConfig.AspNetFrontend + 25);

        var gatewayMain = new Main(builder, false);
        var currentDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        if (currentDirectory != null)
        {
            builder.ConfigureHost(c => c.HostBuilder.UseContentRoot(currentDirectory));
        }

        builder.RegisterServices(s =>
        {
            overrideServices?.Invoke(s.Services);
        }, PriorityModuleRegisterConfig.Background);

        // Run is not awaited, so its faults reach only the console, through LogRunTaskErrors.
        _ = gatewayMain.Run().ContinueWith(LogRunTaskErrors!);

        // Startup waits here until the host has finished initializing, before any service is
        // resolved below.
        await builder.WaitTillInitializedAsync();

        var services = await builder.GetServiceProviderAsync();

        // Instantiate IGCoreApi during startup.
        _ = services.GetRequiredService<IGCoreApi>();

        services.MapActions();

        // The bridge takes its gateway and command handler from the built container.
        _instance = ActivatorUtilities.CreateInstance<SelroLixBridge>(services);
        _instance!.Start();

        // Returns the buffer length it was given, unchanged.
        return len;
    }

    private static void LogRunTaskErrors(Task runTask)
    {
        // Canceled and faulted runs both fall through; for a cancel the printed exception is null.
        if (runTask.IsCompletedSuccessfully)
            return;

        System.Console.WriteLine("Run task faulted");
        System.Console.WriteLine(runTask.Exception);
    }

    public static SelroLixBridge Instance => _instance ?? throw new InvalidOperationException("SelroLixBridge is not initialized. Call Startup first!");

    private static SelroLixBridge? _instance;

    public unsafe static bool HandleGatewayCommand(
        void* context,
        void* commandWireData,
        int commandWireSize,
        RequestProtoBytesBuffer requestResultBuffer)
    {
        // Throws InvalidOperationException via Instance if Startup has not assigned the bridge
        // yet.
        return Instance._gatewayCommandExecutor.HandleGatewayCommand(context, commandWireData, commandWireSize, requestResultBuffer);
    }

    public IServiceProvider AppServices { get; }

    public SelroLixBridge(IPluginGateway gateway, IGatewayCommandHandler gch, ILoggerFactory lf, IServiceProvider services)
    {
        _gateway = gateway;
        _gatewayCommandExecutor = new GatewayCommandExecutor(gch, lf.CreateLogger<GatewayCommandExecutor>());
        AppServices = services;
    }

    private void Start()
    {
        _gateway.Start();
    }

    private readonly IPluginGateway _gateway;
    private readonly GatewayCommandExecutor _gatewayCommandExecutor;
}
