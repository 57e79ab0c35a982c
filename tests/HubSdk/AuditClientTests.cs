using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Audit.Client;
using Alvezo.Modules.Feature.Audit.Client.Config;
using Alvezo.Modules.Feature.Https;
using Alvezo.Shared.Modules.Feature.Audit.Common;
using Alvezo.Shared.Modules.Feature.Audit.Interfaces;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace BackEnd.Tests.HubSdk;

public class AuditClientTests
{
    private class PlainHandlers : IGetDefaultHttpMessageHandler
    {
        public HttpMessageHandler GetNewDefaultHandler() => new HttpClientHandler();
        public Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> GetDefaultServerCertificateCustomValidationCallback() => (_, _, _, _) => true;
    }

    [Fact]
    public async Task Logged_entry_is_posted_as_json_to_the_destination()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();

        var destinations = Options.Create(new AuditDestinationServersConfig
        {
            AuditDestinations = [new AuditDestination { ExporterName = "Main", Endpoint = $"http://127.0.0.1:{port}" }]
        });
        var factory = new AuditClientFactory(null!, new PlainHandlers(), destinations);
        IAuditLogger logger = new AuditLogInstanceManager(NullLogger<AuditLogInstance>.Instance, factory, destinations,
            Options.Create(new AuditPollySettingsConfig()), factory, Options.Create(new AuditClientConfig()));

        logger.LogAuditCritical(("action", "login"));

        var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(5));
        var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
        context.Response.Close();
        Assert.Equal("/v1/auditentries", context.Request.Url!.AbsolutePath);
        var sent = Assert.Single(JsonSerializer.Deserialize<AuditLogEntryBaseRequests>(body)!.AuditLogEntries);
        Assert.Equal(AuditLogSeverity.Critical, new AuditLogEntryBase(sent).Severity);
        Assert.Contains("login", sent.AuditJsonMessage);
    }

    [Fact]
    public async Task Dispose_does_not_wait_out_the_retry_delays_when_the_server_is_down()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var destination = new AuditDestination { ExporterName = "Main", Endpoint = $"http://127.0.0.1:{port}" };
        var destinations = Options.Create(new AuditDestinationServersConfig { AuditDestinations = [destination] });
        var factory = new AuditClientFactory(null!, new PlainHandlers(), destinations);
        var instance = new AuditLogInstance(NullLogger<AuditLogInstance>.Instance, new AuditClientConfig(), factory,
            Options.Create(new AuditPollySettingsConfig()), destination);

        ((IAuditLogger)instance).LogAuditCritical(("action", "login"));
        await Task.Delay(TimeSpan.FromSeconds(1)); // the first post fails and the 5 s retry delay starts

        await Task.Run(instance.Dispose).WaitAsync(TimeSpan.FromSeconds(3));
    }
}
