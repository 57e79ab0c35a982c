using System.Diagnostics;
using System.Text.Json;
using Alvezo.GHub.Sdk.Services;
using HubStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace BackEnd.Tests.HubSdk;

/// <summary>
/// Runs the module app in HubSdk/App (hub registration module) against the hub stand-in on 127.0.0.1.
/// </summary>
public class HubRegistrationTests
{
    private static readonly string BinDir = AppContext.BaseDirectory.TrimEnd('/');
    private static readonly string AppDir = Path.Combine(Path.GetFullPath(Path.Combine(BinDir, "../../../..")), "tests/HubSdk/App/bin",
        Path.GetFileName(Path.GetDirectoryName(BinDir)!), Path.GetFileName(BinDir));

    internal static async Task<(WebApplication App, string Url, string HttpsUrl)> StartHubAsync()
    {
        var hub = Hub.Build(["--urls", "http://127.0.0.1:0;https://127.0.0.1:0"]);
        await hub.StartAsync();
        var addresses = hub.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses;
        return (hub, addresses.First(a => a.StartsWith("http:")), addresses.First(a => a.StartsWith("https:")));
    }

    private static string RunApp(string name, Dictionary<string, string>? env, params string[] args)
    {
        var workDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name)).FullName; // holds its config store cache
        var psi = new ProcessStartInfo(Path.Combine(AppDir, "HubSdkApp")) { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workDir };
        foreach (var a in args) psi.ArgumentList.Add(a);
        psi.Environment["HUBSDK_APP_NAME"] = name;
        foreach (var (k, v) in env ?? []) psi.Environment[k] = v;
        using var p = Process.Start(psi)!;
        var stdout = p.StandardOutput.ReadToEndAsync();
        var stderr = p.StandardError.ReadToEndAsync();
        if (!p.WaitForExit(30_000)) { p.Kill(true); throw new TimeoutException(string.Join(' ', args)); }
        return stdout.Result + stderr.Result;
    }

    private static Guid Provision(string name, string url) =>
        RunApp(name, null, "--generate-service-token", "--ghub-url", url, "--user", "admin", "--password", "admin", "--service-4cc", "TEST")
            .Contains("Service Token generated successfull.")
            ? JsonDocument.Parse(File.ReadAllText(Path.Combine(ConfigDir(name), "serviceID.json"))).RootElement.GetProperty("ServiceID").GetGuid()
            : Guid.Empty;

    private static string ConfigDir(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alvezo", name);

    [Fact]
    public async Task Provisioned_service_registers_and_disconnects_on_stop()
    {
        var (hub, url, _) = await StartHubAsync();
        var name = "HubSdkTest" + Guid.NewGuid().ToString("N")[..8];
        try
        {
            var identity = new GIdentityClient(NullLogger<GIdentityClient>.Instance, new HttpClient());
            await Assert.ThrowsAsync<Exception>(() => identity.GetAccessTokenAsync(url, "admin", "wrong"));
            var id = Provision(name, url);
            Assert.StartsWith("54534554", id.ToString("N")); // "TEST"

            var output = RunApp(name, null);
            Assert.Contains($"connected {id}", output);
            var state = hub.Services.GetRequiredService<HubState>();
            var events = state.Events.ToArray();
            Assert.Contains($"ServiceConnect {id} HubSdkApp", events);
            Assert.Equal($"ServiceDisconnect {id}", events.Last());

            // The config entry and the resource the app wrote through its connection.
            Assert.Equal(new byte[] { 1, 2, 3 }, state.ConfigStore[$"{id}/HubSdkApp/probe"].Value);
            var resource = Assert.Single(state.Resources);
            Assert.Contains($"resource {resource.Key}", output);
            Assert.Equal(id, resource.Value.GetProperty("parentResourceId").GetGuid());
        }
        finally
        {
            await hub.StopAsync();
            foreach (var dir in new[] { ConfigDir(name), Path.Combine(Path.GetTempPath(), name) })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task Nohub_switch_and_feature_flag_run_the_service_without_hub()
    {
        var (hub, url, _) = await StartHubAsync();
        var name = "HubSdkTest" + Guid.NewGuid().ToString("N")[..8];
        try
        {
            var id = Provision(name, url);
            var shown = RunApp(name, null, "--show-service-id");
            Assert.Contains($"Service ID: {id}", shown);
            Assert.DoesNotContain("standalone", shown);
            Assert.Contains("standalone", RunApp(name, null, "--nohub"));
            Assert.Contains("standalone", RunApp(name, new() { ["FeatureManagement__DisableHubConnection"] = "true" }));
            Assert.DoesNotContain(hub.Services.GetRequiredService<HubState>().Events, e => e.StartsWith("ServiceConnect"));
        }
        finally
        {
            await hub.StopAsync();
            foreach (var dir in new[] { ConfigDir(name), Path.Combine(Path.GetTempPath(), name) })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }
}
