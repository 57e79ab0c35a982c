using System.Net.Http.Headers;
using System.Reflection;
using System.Text.Json;
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Services;
using Alvezo.GHub.Sdk.Utils;
using BackEnd.Tests.EventMapping;
using BackEnd.Tests.HubSdk;
using HubStandIn;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix.Service;
using MeldaTro.Gateway.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.FeatureManagement;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.Database;

namespace BackEnd.Tests.Metadata;

/// <summary>
/// The gateway's hub registration (RegisterResourcesService) against the hub stand-in on 127.0.0.1.
/// </summary>
[Collection("Gateway database")]
public class HubResourcesTests
{
    // Every flag off: no SSL validation (the stand-in's http URL), hub connection not disabled.
    public class NoFlags : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? m, object?[]? a) => false;
    }

    [Fact]
    public async Task RegisteredGateway_PublishesTheImportedPluginsAndMediaChannelsAsResources()
    {
        var (hub, url, _) = await HubRegistrationTests.StartHubAsync();
        var dbFile = Path.Combine(Path.GetTempPath(), $"hub-resources-{Guid.NewGuid():N}.db");
        Environment.SetEnvironmentVariable("DB_FILENAME", dbFile);
        var data = new DataService();
        Environment.SetEnvironmentVariable("DB_FILENAME", null);
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        try
        {
            // The service token the gateway is provisioned with.
            using var http = new HttpClient { BaseAddress = new Uri(url) };
            var login = await http.PostAsync("/api/v1/OAuth/token", new FormUrlEncodedContent(new Dictionary<string, string> { ["Username"] = "admin", ["Password"] = "admin" }));
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", JsonDocument.Parse(await login.Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString());
            var token = await http.GetStringAsync("/api/v1/OAuth/serviceToken?audience=G-Core");

            var configuration = new ConfigurationBuilder().Build();
            var features = new ServiceCollection().AddSingleton<IConfiguration>(configuration).AddFeatureManagement().Services.BuildServiceProvider();
            var id = Guid.NewGuid();
            var connection = new HttpHubConnection(new GHubServiceRegistrationOptions { Id = id, GHubHost = url, Token = token },
                new GHubServiceConfigBuilder("G-Core", PredefinedServiceTypes.Gateway.ToString(), "G-Core", "1.0").WithFourCC("GBGW").Build(),
                NullLogger<HttpHubConnection>.Instance, new ConfigCacheService(), features.GetRequiredService<IFeatureManager>(),
                DispatchProxy.Create<IFeatureFlagService, NoFlags>(), [], NullLoggerFactory.Instance);
            var setup = new SetupConverterService(data, NullLogger<SetupConverterService>.Instance);
            new RegisterResourcesService(data, connection, setup, DispatchProxy.Create<ISetupLockService, EventMappingTests.Nothing>(),
                NullLogger<RegisterResourcesService>.Instance).Start();
            var run = connection.RunAsync(cts.Token);
            var state = hub.Services.GetRequiredService<HubState>();
            for (var i = 0; i < 100 && !state.Events.Contains("ConnectResources (0)"); i++) await Task.Delay(50);

            // The core's setup arrives (NotifySetupChanged): its plugin and media channel become the gateway's resources.
            var plugin = Guid.NewGuid();
            var channel = Guid.NewGuid();
            setup.ImportFromSelroLixSetup(new HardwareSetup
            {
                Nodes = { new HardwareNode { Id = plugin, LoaderId = Guid.NewGuid(), DisplayName = "Hanwha 1", FactoryName = "HanwhaPlugin.HanwhaPluginProvider" } },
                MediaChannels = { new MediaChannel { ChannelId = channel, ModuleId = Guid.NewGuid(), DisplayName = "Gate", GlobalId = 7, LocalId = 1 } }
            }, []);
            for (var i = 0; i < 100 && state.Resources.Count < 2; i++) await Task.Delay(50);

            Assert.Contains($"ServiceConnect {id} G-Core", state.Events);
            var resources = state.Resources.Values.ToList();
            Assert.Equal(2, resources.Count);
            Assert.Contains(resources, r => r.GetProperty("name").GetString() == "Hanwha 1" && r.GetProperty("localId").GetString() == plugin.ToString());
            Assert.Contains(resources, r => r.GetProperty("name").GetString() == "Gate" && r.GetProperty("localId").GetString() == channel.ToString());
            Assert.All(resources, r => Assert.Equal(id, r.GetProperty("parentResourceId").GetGuid()));
            cts.Cancel();
            await Task.WhenAny(run, Task.Delay(2000));
        }
        finally
        {
            await hub.StopAsync();
            data.Dispose();
            File.Delete(dbFile);
        }
    }
}
