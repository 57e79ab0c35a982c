using System.Net;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using Alvezo.Modules;
using Alvezo.Modules.Enumerations;
using Alvezo.Modules.Feature.Authentication;
using Alvezo.Modules.Feature.Authentication.Config;
using Alvezo.Modules.Feature.Https.Adapters;
using Alvezo.Modules.Feature.Https.Constants;
using Alvezo.Modules.Feature.Https.Ports;
using Alvezo.Shared.Modules.Interfaces;
using Alvezo.Shared.Modules.Ports;
using HubStandIn;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace BackEnd.Tests.HubSdk;

[ApiController]
[Authorize]
[Route("api/jwtprobe")]
public class JwtProbeController : ControllerBase
{
    [HttpGet]
    public string Get() => User.FindFirst("sub")?.Value ?? User.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? "";
}

/// <summary>
/// What FeatureJwtAuthentication takes from the HTTPS feature (the auth HTTP client, trusting the hub
/// stand-in's certificate, and the certificate list), a loopback URL and the probe controller.
/// </summary>
public class JwtTestModule : IMainBase
{
    public static void InitializeModule(IModuleInitialization init)
    {
        init.ConfigureHost(h => h.WebHostBuilder.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0)));
        init.RegisterServices(r =>
        {
            r.Services.AddHttpClient(HttpsConstants.HttpClientAuth).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, cert, _, _) => cert?.Thumbprint == Hub.Certificate.Thumbprint,
            });
            r.Services.AddSingleton<IGetHttpClient, HttpClientFactory>();
            r.Services.AddSingleton<ICertificateList, AuthenticationCertificates>();
            r.AddLocalWebApiControllers<JwtProbeController>();
        });
    }
}

public class JwtAuthenticationTests
{
    [Fact]
    public async Task Bearer_token_signed_with_the_hubs_published_key_is_accepted_forged_or_expired_refused()
    {
        var (hub, _, hubUrl) = await HubRegistrationTests.StartHubAsync();
        Environment.SetEnvironmentVariable("OpenId__Authority", hubUrl);
        var info = new ProductVersionInfo(new ProductName("JwtTestApp"), new ProductVersion(1, 0), new DefaultApiVersion(1, 0), new AppDescription("jwt"));
        var builder = ModuleBuilder.CreateDefaultWeb(info).AddModule<FeatureJwtAuthentication>().AddModule<JwtTestModule>();
        var run = builder.Run(exitImmediately: RunModuleExitMode.ContinueExecution);
        try
        {
            await builder.WaitTillModulesStartedAsync().WaitAsync(TimeSpan.FromSeconds(20));
            var services = await builder.GetServiceProviderAsync();
            var started = new TaskCompletionSource();
            services.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted.Register(() => started.TrySetResult());
            await started.Task.WaitAsync(TimeSpan.FromSeconds(20));
            var address = services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
            using var http = new HttpClient { BaseAddress = new Uri(address) };

            async Task<HttpResponseMessage> Get(string? token, bool asCookie = false)
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, "api/jwtprobe");
                if (token != null && asCookie) request.Headers.Add("Cookie", $"Authorization={token}");
                else if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                return await http.SendAsync(request);
            }

            var valid = Hub.CreateToken(hubUrl, "user-1", "any", [], TimeSpan.FromHours(1));
            var ok = await Get(valid);
            Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
            Assert.Equal("user-1", await ok.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, (await Get(valid, asCookie: true)).StatusCode);

            // A configured key stays trusted next to the hub's fetched keys.
            var localKey = JsonWebKeyConverter.ConvertFromRSASecurityKey(new RsaSecurityKey(RSA.Create(2048)) { KeyId = "local" });
            var options = Options.Create(new SiginingKeyProviderOptions { Authority = hubUrl, SigningKeys = [localKey] });
            var keys = await new SigningKeyProvider(services.GetRequiredService<IGetHttpClient>(), options, services.GetRequiredService<ICertificateList>(), new ServerDiscovery(options)).GetSigningKeysAsync();
            Assert.Contains(localKey, keys);
            Assert.Contains(keys, k => k.KeyId == Hub.SigningKey.KeyId);

            var otherKey = new RsaSecurityKey(RSA.Create(2048)) { KeyId = Hub.SigningKey.KeyId };
            var forged = new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity([new Claim("sub", "user-1")]),
                Expires = DateTime.UtcNow.AddHours(1),
                SigningCredentials = new SigningCredentials(otherKey, SecurityAlgorithms.RsaSha256),
            });
            Assert.Equal(HttpStatusCode.Unauthorized, (await Get(forged)).StatusCode);

            var expired = Hub.CreateToken(hubUrl, "user-1", "any", [], TimeSpan.FromMinutes(1), DateTime.UtcNow.AddHours(-2));
            Assert.Equal(HttpStatusCode.Unauthorized, (await Get(expired)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Get(null)).StatusCode);
        }
        finally
        {
            Environment.SetEnvironmentVariable("OpenId__Authority", null);
            await builder.Stop();
            await run.WaitAsync(TimeSpan.FromSeconds(20));
            await hub.StopAsync();
        }
    }
}
