using System.Diagnostics;
using System.Net.Http.Json;
using System.Text.Json;
using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.MicroUi;
using Alvezo.UiNuget.Feature.Modules;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.FileProviders;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BackEnd.Tests.ModuleHost;

/// <summary>
/// Drives ModuleBuilder through the console module app in ModuleHost/App (run with a command line,
/// systemctl replaced by stubs/systemctl) and through a web module app served on 127.0.0.1.
/// </summary>
public class ModuleHostTests
{
    private static readonly string BinDir = AppContext.BaseDirectory.TrimEnd('/');
    private static readonly string RepoDir = Path.GetFullPath(Path.Combine(BinDir, "../../../.."));
    private static readonly string AppDir = Path.Combine(RepoDir, "tests/ModuleHost/App/bin",
        Path.GetFileName(Path.GetDirectoryName(BinDir)!), Path.GetFileName(BinDir));
    private const string MachineDir = "/etc/ModuleHostApp";

    private static (string Output, string SystemctlCalls, int ExitCode) RunApp(params string[] args)
    {
        var log = Path.GetTempFileName();
        var psi = new ProcessStartInfo(Path.Combine(AppDir, "ModuleHostApp")) { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
        foreach (var a in args) psi.ArgumentList.Add(a);
        psi.Environment["PATH"] = Path.Combine(RepoDir, "stubs/systemctl") + ":" + Environment.GetEnvironmentVariable("PATH");
        psi.Environment["SYSTEMCTL_STANDIN_LOG"] = log;
        using var p = Process.Start(psi)!;
        var output = new System.Text.StringBuilder();
        p.OutputDataReceived += (_, e) =>
        {
            lock (output) output.AppendLine(e.Data);
            // --app-wait runs until a signal: the one systemctl stop sends.
            if (e.Data?.StartsWith("started:") == true && args.Contains("--app-wait")) Process.Start("kill", $"-TERM {p.Id}")!.WaitForExit();
        };
        p.BeginOutputReadLine();
        var stderr = p.StandardError.ReadToEndAsync();
        if (!p.WaitForExit(30_000)) { p.Kill(true); throw new TimeoutException(string.Join(' ', args)); }
        p.WaitForExit();
        var calls = File.ReadAllText(log);
        File.Delete(log);
        lock (output) return (output + stderr.Result, calls, p.ExitCode);
    }

    [Fact]
    public void ConsoleApp_InitializesParsesRunsAndStops()
    {
        var (output, _, exitCode) = RunApp();
        var lines = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("lifecycle:") || l.StartsWith("started:") || l.StartsWith("ended:")).ToArray();
        Assert.Equal(new[] { "lifecycle: init", "lifecycle: parse", "lifecycle: main Demo:Value=base", "started: Running", "lifecycle: stopped", "ended: Completed" }, lines);
        Assert.Equal(0, exitCode);
        // A setting given as the first argument reaches the modules' configuration.
        Assert.Contains("lifecycle: main Demo:Value=cli", RunApp("--Demo:Value=cli").Output);

        // SIGTERM stops the modules as a process exit does.
        var terminated = RunApp("--app-wait").Output;
        Assert.True(terminated.IndexOf("lifecycle: stopped") > terminated.IndexOf("started: Running"), terminated);
    }

    [Fact]
    public void CommandLineResults_EndTheRunOrLetItContinue()
    {
        // Exit and Error end the run before any module's main; the process then ends normally
        // while the app still waits for its modules to start.
        var exit = RunApp("--app-exit");
        Assert.Equal(0, exit.ExitCode);
        Assert.DoesNotContain("Unhandled exception", exit.Output);
        Assert.DoesNotContain("lifecycle: main", exit.Output);
        Assert.DoesNotContain("lifecycle: main", RunApp("--app-error").Output);
        Assert.Contains("started: Running", RunApp("--app-handled-continue").Output);

        // Handled (machine settings help): the later modules still parse, then the run ends.
        var help = RunApp("--helpmachinesettings");
        Assert.Contains($"Machine Config: {MachineDir}/appsettings.machine.json", help.Output);
        Assert.True(help.Output.IndexOf("lifecycle: parse") > help.Output.IndexOf("Machine Settings Commands"));
        Assert.DoesNotContain("lifecycle: main", help.Output);
        Assert.Equal(0, help.ExitCode);

        // LeaveProcess (system service command): the later modules still parse, then the run ends.
        var stop = RunApp("stop", "servicebinpath=bt-none").Output;
        Assert.Contains("Stopping service binary = bt-none succeeded", stop);
        Assert.True(stop.IndexOf("lifecycle: parse") > stop.IndexOf("Stopping service binary"));
        Assert.DoesNotContain("lifecycle: main", stop);
    }

    [Fact]
    public void SystemServiceCommands_InstallStartStopUninstallThroughSystemctl()
    {
        var unit = "backendtests-" + Guid.NewGuid().ToString("N")[..8];
        var unitFile = $"/etc/systemd/system/{unit}.service";
        try
        {
            var install = RunApp("install", $"servicebinpath={unit}");
            Assert.Contains($"Installing service binary = {unit} succeeded", install.Output);
            Assert.Contains($"ExecStart=dotnet {Path.Combine(AppDir, "ModuleHostApp.dll")}", File.ReadAllText(unitFile));
            Assert.Equal($"enable {unit}\n", install.SystemctlCalls);

            Assert.Equal($"stop {unit}\nstart {unit}\n", RunApp("stop", "start", $"servicebinpath={unit}").SystemctlCalls);
            // Without servicebinpath the unit is named after the application.
            Assert.Equal("start ModuleHostApp\n", RunApp("start").SystemctlCalls);

            var uninstall = RunApp("uninstall", $"servicebinpath={unit}");
            Assert.Equal($"stop {unit}\ndisable {unit}\n", uninstall.SystemctlCalls);
            Assert.False(File.Exists(unitFile));
        }
        finally { File.Delete(unitFile); }
    }

    [Fact]
    public void MachineSettingsCommands_ShowOverridesAndGenerateTemplate()
    {
        Directory.CreateDirectory(MachineDir);
        var machineFile = Path.Combine(MachineDir, "appsettings.machine.json");
        var template = machineFile + ".template";
        File.WriteAllText(machineFile, "{ \"Demo\": { \"Value\": \"machine\" } }");
        File.Delete(template);
        try
        {
            var changed = RunApp("--show-config-changed").Output;
            Assert.Contains("Demo:Value = machine [CHANGED] (was: base)", changed);
            Assert.DoesNotContain("Demo:Other", changed);
            Assert.Contains("Demo:Other = unchanged", RunApp("--show-config").Output);

            // The template may already be synced at start-up; the command reports it either way.
            Assert.Contains($"Template: {template}", RunApp("--config-generate-template").Output);
            Assert.Contains("\"Value\": \"base\"", File.ReadAllText(template));

            // The app itself reads the same machine file.
            Assert.Contains("lifecycle: main Demo:Value=machine", RunApp().Output);
        }
        finally { File.Delete(machineFile); }
    }

    public class LoopbackUrlModule : IMainBase
    {
        public static void InitializeModule(IModuleInitialization init) =>
            init.ConfigureHost(h => h.HostBuilder.ConfigureAppConfiguration((_, c) =>
                c.AddInMemoryCollection(new Dictionary<string, string?> { ["urls"] = "http://127.0.0.1:0" })));
    }

    private static async Task<(Task Run, HttpClient Http)> StartWeb(IModuleBuilder builder)
    {
        var run = builder.Run(exitImmediately: RunModuleExitMode.ContinueExecution);
        await builder.WaitTillModulesStartedAsync().WaitAsync(TimeSpan.FromSeconds(20));
        var services = await builder.GetServiceProviderAsync();
        var started = new TaskCompletionSource();
        services.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted.Register(() => started.TrySetResult());
        await started.Task.WaitAsync(TimeSpan.FromSeconds(20));
        var address = services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return (run, new HttpClient { BaseAddress = new Uri(address) });
    }

    [Fact]
    public async Task WebApp_ServesInfoControllerAndSwagger()
    {
        var info = new ProductVersionInfo(new ProductName("WebTestApp"), new ProductVersion(2, 3), new DefaultApiVersion(1, 0), new AppDescription("web"));
        var builder = ModuleBuilder.CreateDefaultWeb(info).AddModule<FeatureUiNuget>().AddModule<LoopbackUrlModule>();
        var (run, http) = await StartWeb(builder);

        var version = await http.GetFromJsonAsync<JsonElement>("/api/Info/ApplicationVersion");
        Assert.Equal("WebTestApp", version.GetProperty("productName").GetString());
        Assert.Equal(3, version.GetProperty("productMinorVersion").GetInt32());
        Assert.True((await http.GetAsync("/api/v1/Info/CurrentDateTime")).IsSuccessStatusCode);
        Assert.Contains("/api/Info/ApplicationVersion", await http.GetStringAsync("/swagger/v1/swagger.json"));

        await builder.Stop();
        await run.WaitAsync(TimeSpan.FromSeconds(20));
    }

    public interface IDemoHostService { }

    public class DemoUiModule : MicroUiModuleBase, IMicroUi
    {
        public static readonly string WwwRoot = Directory.CreateTempSubdirectory("demo-ui").FullName;
        public static void InitializeModule(IModuleInitialization init) => InitializeModuleBase<DemoUiModule>(init, new DemoUiModule());
        public string Name => "demo";
        public bool ProvidesUi => true;
        public bool ProvidesApi => true;
        public IEnumerable<string> IndexFiles => new[] { "index.html" };
        public IFileProvider? StaticFilesProvider => new PhysicalFileProvider(WwwRoot);
        public IEnumerable<Type> ApiControllers => new[] { typeof(DemoUiController) };
        public IEnumerable<Type> RequiredHostServices => new[] { typeof(IDemoHostService) };
        public IEnumerable<OpenApiDocumentAccessor> OpenApiDocumentAccessors => new[] { new OpenApiDocumentAccessor("Demo", "demo.json", () => "{\"openapi\":\"3.0.1\"}") };
        public Func<RequestContext, Task>? DynamicIndexRequestHandler => null;
    }

    [Fact]
    public async Task MicroUiModule_ServesApiUiAndDocument_AndReportsMissingHostService()
    {
        File.WriteAllText(Path.Combine(DemoUiModule.WwwRoot, "index.html"), "<html>demo</html>");
        var builder = ModuleBuilder.CreateDefaultWeb().AddModule<DemoUiModule>().AddModule<LoopbackUrlModule>();
        var (run, http) = await StartWeb(builder);

        Assert.Equal("hello", await http.GetStringAsync("/api/demo/hello"));
        Assert.Equal("<html>demo</html>", await http.GetStringAsync("/app/demo"));
        var document = await http.GetFromJsonAsync<JsonElement>("/api-documents/demo/demo.json");
        Assert.Equal("/api", document.GetProperty("servers")[0].GetProperty("url").GetString());
        // The missing host service is a validation error that does not stop the application.
        Assert.Equal(ModuleEntryState.ConfigureFailed, builder.GetModuleState<DemoUiModule>().ModuleState);

        await builder.Stop();
        await run.WaitAsync(TimeSpan.FromSeconds(20));
    }
}

/// <summary>MVC finds only top-level public controllers.</summary>
public class DemoUiController : ControllerBase
{
    [HttpGet("demo/hello")]
    public string Hello() => "hello";
}
