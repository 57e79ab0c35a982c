using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Feature.MachineSettings;
using Alvezo.Modules.Feature.SystemService;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

// Console module app: system service and machine settings modules plus a module reporting its
// lifecycle, started as the loader service starts (its command-line quits end the process). Prints
// "started" with the module states once the modules run, then stops itself (with --app-wait only
// on a signal).
var info = new ProductVersionInfo(new ProductName("ModuleHostApp"), new ProductVersion(1, 0), new DefaultApiVersion(1, 0), new AppDescription("module host test app"));
var builder = ModuleBuilder.CreateConsoleWithoutWeb(info)
    .AddModule<FeatureSystemService>()
    .AddModule<FeatureMachineSettings>()
    .AddModule<LifecycleModule>();

var run = builder.Run(TerminationBehavior.SimplyWaitForRunningModules, ModuleRunType.NormalConsole, -1, RunModuleExitMode.WaitAllCompleted);
await builder.EnsureApplicationInitialized();
await builder.EnsureAllSystemModulesRunning();
await builder.EnsureModuleRunning<LifecycleModule>();
Console.WriteLine($"started: {builder.GetModuleState<LifecycleModule>().ModuleState}");
if (!args.Contains("--app-wait")) await builder.Stop();
await run;
Console.WriteLine($"ended: {builder.GetModuleState<LifecycleModule>().ModuleState}");

public class Marker { }

public class LifecycleModule : IMainEntry
{
    private readonly IConfiguration _configuration;

    public LifecycleModule(Marker marker, IConfiguration configuration) => _configuration = configuration;

    public static void InitializeModule(IModuleInitialization init)
    {
        Console.WriteLine("lifecycle: init");
        init.RegisterServices(r => r.Services.AddSingleton(new Marker()));
    }

    public static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
    {
        Console.WriteLine("lifecycle: parse");
        var args = Environment.GetCommandLineArgs();
        if (args.Contains("--app-exit")) return CommandLineParseResult.Exit;
        if (args.Contains("--app-error")) return CommandLineParseResult.Error;
        if (args.Contains("--app-handled-continue")) return CommandLineParseResult.HandledContinue;
        return CommandLineParseResult.Continue;
    }

    public async Task MainAsync(CancellationToken token = default)
    {
        Console.WriteLine($"lifecycle: main Demo:Value={_configuration["Demo:Value"]}");
        try { await Task.Delay(Timeout.Infinite, token); }
        catch (OperationCanceledException) { Console.WriteLine("lifecycle: stopped"); }
    }
}
