/*
 * Sets up bearer-token authentication for every scheme name it is asked about. Token signatures
 * are checked against keys from the signing key provider, picked by key id. Issuer and audience
 * are not checked, but expiry is. The events take the token from a WebSocket protocol header or a
 * cookie. On a failed validation they write a plain 401 body, after which the challenge step stays
 * silent because the response has begun.
 */
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Linq;
using System.Threading.Tasks;
namespace Alvezo.Modules.Feature.Authentication;
public class ConfigureJwtBearerOptions : IConfigureNamedOptions<JwtBearerOptions>
{
    private readonly ILogger<ConfigureJwtBearerOptions> _logger;
    private readonly ISigningKeyProvider _signingKeyProvider;

    public ConfigureJwtBearerOptions(ILogger<ConfigureJwtBearerOptions> logger, ISigningKeyProvider signingKeyProvider)
    {
        _logger = logger;
        _signingKeyProvider = signingKeyProvider;
    }

    public void Configure(JwtBearerOptions options)
    {
        options.SaveToken = true;
        options.IncludeErrorDetails = true;

        options.TokenValidationParameters = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = true,
            IssuerSigningKeyResolver = (token, securityToken, kid, validationParameters) =>
            {
                var keyProvider = _signingKeyProvider ?? throw new Exception();
                // Blocks on the provider's first load, so the first request waits until the
                // certificate, configured, cached and hub keys are gathered.
                var result = keyProvider.GetSigningKeysAsync().Result;
                var keys = result.Where(x => x.KeyId == kid).ToArray();
                // Example: a token with kid "k1", checked against keys k1 and k2, is offered only
                // k1; with no match, null offers no key for this token.
                return keys.Length == 0 ? null : keys;
            }
        };

        options.Events = new JwtBearerEvents
        {
            OnMessageReceived = context =>
            {
                // Checked in order: the WebSocket protocol header wins over the cookie; with
                // neither, Token stays unset and the handler reads the Authorization header
                // itself.
                if (context.Request.Headers.TryGetValue("Sec-WebSocket-Protocol", out var token))
                    context.Token = token;
                else if (context.Request.Cookies.TryGetValue("Authorization", out var cookie))
                    context.Token = cookie;

                _logger.LogTrace("Token received");
                return Task.CompletedTask;
            },
            OnChallenge = context =>
            {
                // OnAuthenticationFailed has already answered 401.
                if (context.Response.HasStarted)
                    context.HandleResponse();
                return Task.CompletedTask;
            },

            OnTokenValidated = context =>
            {
                context.Success();
                return Task.CompletedTask;
            },
            OnAuthenticationFailed = context =>
            {
                _logger.LogError("Auth failed");
                context.Response.StatusCode = 401;
                context.Response.ContentType = "text/plain";
                return context.Response.WriteAsync("Invalid token");
            }
        };
    }

    /// <summary>
    /// Every named instance, including the default "Bearer" scheme, gets the same settings.
    /// </summary>
    public void Configure(string name, JwtBearerOptions options)
    {
        Configure(options);
    }

}
