using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Alvezo.Modules.Feature.Authentication.Config;
using Alvezo.Modules.Feature.Https;
using Alvezo.Modules.Feature.Https.Ports;
using Alvezo.Shared.Modules.Ports;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

/// <summary>
/// The OpenID server whose published keys sign the bearer tokens: configuration "OpenId:Authority"
/// (empty: no discovery).
/// </summary>
public class ServerDiscovery(IOptions<SiginingKeyProviderOptions> options) : IServerDiscovery
{
    /// <summary>
    /// Trailing slashes are trimmed because the caller appends "/.well-known/openid-configuration";
    /// "a//" becomes "a".
    /// </summary>
    public Task<string> GetServerUri() => Task.FromResult<string>(options.Value.Authority.TrimEnd('/'));
}

public interface IServerDiscovery
{
    Task<string> GetServerUri();
}
