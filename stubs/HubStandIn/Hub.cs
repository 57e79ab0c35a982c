// Stands in for the hub server (see Program.cs): everything is kept in memory; tokens are signed
// with an RSA key made at start and published at /protocol/openid-connect/certs.
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace HubStandIn;

public class HubState
{
    public ConcurrentDictionary<Guid, JsonElement> Services { get; } = new();
    public ConcurrentDictionary<Guid, bool> Connected { get; } = new();
    public ConcurrentDictionary<Guid, JsonElement> Resources { get; } = new();
    public ConcurrentDictionary<Guid, JsonElement> ResourceStates { get; } = new();
    public ConcurrentDictionary<string, ConfigEntry> ConfigStore { get; } = new();
    public List<JsonElement> Permissions { get; } = [];
    public ConcurrentQueue<string> Events { get; } = new();

    public void Log(string e)
    {
        Events.Enqueue(e);
        Console.WriteLine($"[hub] {e}");
    }
}

public record ConfigEntry(string Key, string ConfigName, byte[] Value, long Counter);

public static class Hub
{
    public static readonly RsaSecurityKey SigningKey = new(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };

    // Self-signed server certificate for https:// URLs (made at start, like the signing key).
    public static readonly X509Certificate2 Certificate = CreateCertificate();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = Certificate));
        builder.Services.AddSingleton<HubState>();
        var app = builder.Build();
        var state = app.Services.GetRequiredService<HubState>();
        var user = app.Configuration["User"] ?? "admin";
        var password = app.Configuration["Password"] ?? "admin";
        string BaseUri(HttpRequest r) => $"{r.Scheme}://{r.Host}";

        app.MapGet("/.well-known/openid-configuration", (HttpRequest r) => Results.Json(new
        {
            issuer = BaseUri(r),
            jwks_uri = BaseUri(r) + "/protocol/openid-connect/certs",
            token_endpoint = BaseUri(r) + "/api/v1/OAuth/token",
        }));
        app.MapGet("/protocol/openid-connect/certs", () =>
        {
            var p = SigningKey.Rsa.ExportParameters(false);
            return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = SigningKey.KeyId, n = Base64UrlEncoder.Encode(p.Modulus), e = Base64UrlEncoder.Encode(p.Exponent) } } });
        });

        app.MapPost("/api/v1/OAuth/token", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            if (form["Username"] != user || form["Password"] != password)
                return Results.BadRequest(new { errorMessage = "Invalid user name or password" });
            state.Log($"token for {user}");
            return Results.Json(new
            {
                access_token = CreateToken(BaseUri(r), user, "hub", [new Claim(ClaimTypes.Role, "admin")], TimeSpan.FromHours(1)),
                token_type = "Bearer",
                expires_in = 3600,
                refresh_token = Guid.NewGuid().ToString("N"),
                refresh_token_expires_in = 86400,
            });
        });
        app.MapGet("/api/v1/OAuth/serviceToken", (HttpRequest r, string audience) =>
        {
            var caller = Validate(r);
            if (caller == null || caller.HasClaim(c => c.Type == "Service"))
                return Results.Unauthorized();
            state.Log($"service token for {audience}");
            return Results.Text(CreateToken(BaseUri(r), audience, audience, [new Claim("Service", audience)], TimeSpan.FromDays(365)));
        });
        app.MapGet("/api/v1/oauth/permission-profile", (HttpRequest r) =>
        {
            var caller = Validate(r);
            if (caller == null)
                return Results.Unauthorized();
            var isService = caller.HasClaim(c => c.Type == "Service");
            List<Guid> ids;
            lock (state.Permissions)
                ids = state.Permissions.Select(p => p.GetProperty("id").GetGuid()).ToList();
            return Results.Json(new { hasAll = isService, permissions = isService ? [] : ids });
        });

        // Everything below is for registered services and needs a valid token.
        var api = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
            Validate(ctx.HttpContext.Request) == null ? Results.Unauthorized() : await next(ctx));

        api.MapPost("/api/1/Resources/ServiceConnect", ([FromBody] JsonElement registration) =>
        {
            var id = registration.GetProperty("id").GetGuid();
            state.Services[id] = registration;
            state.Connected[id] = true;
            state.Log($"ServiceConnect {id} {registration.GetProperty("name").GetString()}");
            return Results.Ok();
        });
        api.MapPost("/api/1/Resources/Ping", ([FromBody] Guid id) =>
        {
            state.Log($"Ping {id}");
            return state.Connected.TryGetValue(id, out var c) && c ? Results.Ok() : Results.NotFound();
        });
        api.MapPost("/api/1/Resources/ServiceDisconnect", ([FromBody] Guid id) =>
        {
            state.Connected[id] = false;
            state.Log($"ServiceDisconnect {id}");
            return Results.Ok();
        });
        api.MapPut("/api/v1/Permissions/batch", ([FromBody] List<JsonElement> permissions) =>
        {
            lock (state.Permissions)
                state.Permissions.AddRange(permissions);
            state.Log($"Permissions batch ({permissions.Count})");
            return Results.Ok();
        });

        api.MapPost("/api/1/Resources/ConnectResources", ([FromBody] List<JsonElement> resources) =>
        {
            var result = new List<Dictionary<string, JsonElement>>();
            foreach (var resource in resources)
            {
                var fields = resource.Deserialize<Dictionary<string, JsonElement>>()!;
                var id = fields.TryGetValue("id", out var v) && v.GetGuid() != Guid.Empty ? v.GetGuid() : Guid.NewGuid();
                fields["id"] = JsonSerializer.SerializeToElement(id);
                state.Resources[id] = JsonSerializer.SerializeToElement(fields);
                result.Add(fields);
            }
            state.Log($"ConnectResources ({resources.Count})");
            return Results.Json(result);
        });
        api.MapPost("/api/1/Resources/DisconnectResources", ([FromBody] List<Guid> ids) => { state.Log($"DisconnectResources ({ids.Count})"); return Results.Ok(); });
        api.MapDelete("/api/1/Resources/DeleteResources", (HttpRequest r) => DeleteResources(state, r));
        api.MapGet("/api/1/Resources/GetResources", () => Results.Json(state.Resources.Select(kv => new { key = kv.Key, value = kv.Value })));
        api.MapGet("/api/1/Resources/GetResource/{id:guid}", (Guid id) => state.Resources.TryGetValue(id, out var r) ? Results.Json(r) : Results.NotFound());
        api.MapGet("/api/1/Resources/GetTags", () => Results.Json(state.Resources.Values
            .SelectMany(r => r.TryGetProperty("tags", out var t) ? t.EnumerateArray().Select(x => x.GetString()) : []).Distinct()));
        api.MapPost("/api/1/Resources/UpdateResourceState", (Guid resourceId, [FromBody] JsonElement resourceState) =>
        {
            state.ResourceStates[resourceId] = resourceState;
            return Results.Ok();
        });
        api.MapGet("/api/1/Resources/GetResourceState/{id:guid}", (Guid id) => state.ResourceStates.TryGetValue(id, out var s) ? Results.Json(s) : Results.NotFound());

        api.MapGet("/api/v1/SystemSettings/{id}", (string id) =>
        {
            var value = app.Configuration[$"SystemSettings:{id}"] ?? (id == "AlvezoHubExternalAddress" ? "127.0.0.1" : null);
            return value == null ? Results.NotFound() : Results.Json(new { id, value });
        });

        api.MapGet("/api/v1/ConfigStore", (HttpRequest r) => Results.Json(state.ConfigStore.Values.Where(c => c.Key.StartsWith(Caller(r)))));
        api.MapGet("/api/v1/ConfigStore/{name}", (HttpRequest r, string name) =>
            state.ConfigStore.TryGetValue(ConfigKey(state, r, name), out var c) ? Results.Json(c) : Results.NotFound());
        api.MapPost("/api/v1/ConfigStore/{name}", (HttpRequest r, string name, [FromBody] byte[] value) =>
        {
            var key = ConfigKey(state, r, name);
            return state.ConfigStore.TryAdd(key, new ConfigEntry(key, name, value, 0)) ? Results.Ok() : Results.Conflict();
        });
        api.MapPut("/api/v1/ConfigStore/{name}", (HttpRequest r, string name, [FromBody] byte[] value) =>
        {
            var key = ConfigKey(state, r, name);
            state.ConfigStore.AddOrUpdate(key, new ConfigEntry(key, name, value, 0), (_, old) => old with { Value = value, Counter = old.Counter + 1 });
            return Results.Ok();
        });
        api.MapDelete("/api/v1/ConfigStore/{name}", (HttpRequest r, string name) =>
            state.ConfigStore.TryRemove(ConfigKey(state, r, name), out _) ? Results.Ok() : Results.NotFound());

        return app;
    }

    private static async Task<IResult> DeleteResources(HubState state, HttpRequest r)
    {
        var ids = await r.ReadFromJsonAsync<List<Guid>>() ?? [];
        foreach (var id in ids)
            state.Resources.TryRemove(id, out _);
        state.Log($"DeleteResources ({ids.Count})");
        return Results.Ok();
    }

    // Config store keys as the SDK builds them: "{serviceId}/{serviceName}/{configName}".
    private static string ConfigKey(HubState state, HttpRequest r, string name)
    {
        var service = Caller(r);
        var serviceName = Guid.TryParse(service, out var id) && state.Services.TryGetValue(id, out var reg) ? reg.GetProperty("name").GetString() : "";
        return $"{service}/{serviceName}/{name}";
    }

    private static string Caller(HttpRequest r) => Validate(r)?.FindFirst("sub")?.Value ?? "";

    private static X509Certificate2 CreateCertificate()
    {
        var request = new CertificateRequest("CN=hub-stand-in", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddIpAddress(System.Net.IPAddress.Loopback);
        san.AddDnsName("localhost");
        request.CertificateExtensions.Add(san.Build());
        using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
    }

    public static string CreateToken(string issuer, string subject, string audience, IEnumerable<Claim> claims, TimeSpan lifetime, DateTime? notBefore = null)
    {
        var start = notBefore ?? DateTime.UtcNow;
        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Audience = audience,
            Subject = new ClaimsIdentity(claims.Append(new Claim("sub", subject))),
            NotBefore = start,
            IssuedAt = start,
            Expires = start + lifetime,
            SigningCredentials = new SigningCredentials(SigningKey, SecurityAlgorithms.RsaSha256),
        });
    }

    // The bearer token of a request (Authorization header, else the Authorization cookie the SDK sets).
    private static ClaimsIdentity? Validate(HttpRequest r)
    {
        var header = r.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..] : r.Cookies["Authorization"];
        if (string.IsNullOrEmpty(token))
            return null;
        var result = new JsonWebTokenHandler().ValidateTokenAsync(token, new TokenValidationParameters
        {
            IssuerSigningKey = SigningKey,
            ValidateIssuer = false,
            ValidateAudience = false,
        }).Result;
        return result.IsValid ? result.ClaimsIdentity : null;
    }
}
