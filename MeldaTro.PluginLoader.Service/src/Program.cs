/*
 * Starts the plugin loader service. On Linux, certificates are imported into the store before any
 * module is built. The module pipeline is then started without awaiting, so that startup can be
 * checked in stages. The process exits with code 1 if the HTTPS module did not initialize.
 * Otherwise it waits for specific modules, then awaits the run task until all modules complete.
 */
using System;
using System.Threading.Tasks;
using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Feature.Authentication;
using Alvezo.Modules.Feature.Https;
using Alvezo.Modules.Feature.SystemService;
using MeldaTro.MainModule;
using MeldaTro.PluginLoader;
using System.Runtime.InteropServices;
using MeldaTro.PluginLoader.Service.Utils;

public class Program
{
    static async Task Main(string[] args)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            CertImporter.Import();
        }

        var version = new ProductVersion(1, 2);
        var info = new ProductVersionInfo(new ProductName("PluginLoader"), version, new DefaultApiVersion(1, 0), new AppDescription(""));
        var appBuilder = ModuleBuilder.CreateConsoleWithoutWeb(info)

            .AddModule<FeatureSystemService>()
            .AddModule<FeatureHttps>()
            .AddModule<GHubPlClientRegistrationModule>()
            .AddModule<FeatureJwtAuthentication>()
            .AddModule<MeldaTro.MainModule.MainModule>()
            .AddModule<PluginLoaderModule>();


        // The run task is kept rather than awaited so the checks below can observe startup; it is
        // only awaited at the very end.
        var runTask = appBuilder.Run(TerminationBehavior.StopAfterCurrentIteration, ModuleRunType.FireAndForget, -1, RunModuleExitMode.WaitAllCompleted);

        await appBuilder.EnsureApplicationInitialized();
        await appBuilder.EnsureAllSystemModulesRunning();
        await appBuilder.WaitTillInitializedAsync();

        var httpsModuleResult = appBuilder.GetModuleState<FeatureHttps>().ModuleState;
        // InitializeNotRequired also counts as failure here, so the service never runs without
        // HTTPS set up.
        if (httpsModuleResult is ModuleEntryState.InitializeFailed or ModuleEntryState.InitializeFailedUnstable or ModuleEntryState.InitializeNotRequired)
        {
            Console.WriteLine("FeatureHttps failed to initialize. Certificate missing");
            // Exits at once without awaiting the run task, so modules that are already running get
            // no orderly shutdown.
            Environment.Exit(1);
        }

        await appBuilder.EnsureModuleInitialized<FeatureSystemService>();

        await appBuilder.EnsureModuleInitialized<FeatureHttps>();

        await appBuilder.EnsureModuleInitialized<PluginLoaderModule>();

        await appBuilder.EnsureModuleRunning<MeldaTro.MainModule.MainModule>();

        await runTask;
    }
}
