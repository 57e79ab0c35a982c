using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Utils;
using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Logging;

// Console module app: the hub registration module plus a probe that prints "connected <id>" once the
// service is registered (then writes a config entry and registers a resource), or "standalone";
// after that the app stops itself.
var info = new ProductVersionInfo(new ProductName("HubSdkApp"), new ProductVersion(1, 0), new DefaultApiVersion(1, 0), new AppDescription("hub SDK test app"));
var builder = ModuleBuilder.CreateConsoleWithoutWeb(info)
    .AddModule<AppRegistrationModule>()
    .AddModule<ConnectionProbe>();

var run = builder.Run(TerminationBehavior.SimplyWaitForRunningModules, ModuleRunType.NormalConsole, -1, RunModuleExitMode.ContinueExecution);
if (await Task.WhenAny(run, ConnectionProbe.Done.Task) != run)
    await builder.Stop();
await run;
Console.WriteLine("ended");

public class AppRegistrationModule : GHubSdkModule
{
    private static readonly GHubServiceConfig ServiceConfig = new GHubServiceConfigBuilder(
            Environment.GetEnvironmentVariable("HUBSDK_APP_NAME") ?? "HubSdkApp", PredefinedServiceTypes.Backend.ToString(), "HubSdkApp", "1.0")
        .WithFourCC("TEST")
        .Build();

    public AppRegistrationModule(ILogger<AppRegistrationModule> logger, IHubConnection connection) : base(logger, connection) { }

    public static void InitializeModule(IModuleInitialization init) => InitializeModule(init, ServiceConfig);

    public static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init) => GHubSdkModule.ParseCommandLine(init);
}

public class ConnectionProbe(IHubConnection hub) : IMainEntry
{
    public static readonly TaskCompletionSource Done = new();

    public async Task MainAsync(CancellationToken token = default)
    {
        if (!hub.Available)
            Console.WriteLine("standalone");
        else
        {
            for (var i = 0; i < 100 && !hub.IsConnected(); i++)
                await Task.Delay(100, token);
            Console.WriteLine(hub.IsConnected() ? $"connected {hub.ServiceId}" : "not connected");
            // A write while the SDK's first config store sync runs can meet the entry that sync just pushed (409).
            try { await hub.WriteConfig("probe", [1, 2, 3]); }
            catch (Exception e) { Console.WriteLine($"write: {e.Message}"); }
            var resources = await hub.ConnectResourcesAsync([new ResourceRegistration { Name = "camera-1", ParentResourceId = hub.ServiceId }]);
            Console.WriteLine($"resource {resources?.Single().Id}");
            // HUBSDK_APP_STAY_MS keeps the app registered longer (the SDK pings every 10 s).
            await Task.Delay(int.Parse(Environment.GetEnvironmentVariable("HUBSDK_APP_STAY_MS") ?? "0"), token);
        }
        Done.TrySetResult();
    }
}
