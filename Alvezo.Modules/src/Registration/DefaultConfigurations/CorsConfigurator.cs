/*
 * Registers ASP.NET Core CORS from the HttpServerConfig.Cors settings and lets the request
 * pipeline ask whether a named policy exists. AddConfiguredCors hands policy building to options
 * configuration, so ConfiguredCors runs when CorsOptions are resolved, with the bound config and
 * host environment. When the allow-all flag for the current environment is set, every configured
 * policy is replaced by an any-origin, any-method, any-header policy.
 */
using Alvezo.Modules.Registration.DefaultConfigurations;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;

namespace Alvezo.Modules.Registration.DefaultConfigurations;

public static class CorsConfigurator
{
    public static bool IsPolicyConfigured(this IApplicationBuilder app, string name)
    {
        var httpServerConfig = app.ApplicationServices.GetRequiredService<IOptions<HttpServerConfig>>().Value;
        var hostEnvironment = app.ApplicationServices.GetRequiredService<IHostEnvironment>();

        // Under allow-all, "Default" counts as configured even when it is not listed, which
        // matches the default policy ConfiguredCors adds in that case.
        if (((hostEnvironment.IsDevelopment() && httpServerConfig.Cors.AllowAllInDevelopment) ||
            (!hostEnvironment.IsDevelopment() && httpServerConfig.Cors.AllowAllInRelease)) && name == PolicyDefault)
            return true;
        
        return httpServerConfig.Cors.Policies.ContainsKey(name);
    }
    
    public static void AddConfiguredCors(this IServiceCollection services)
    {
        services.AddCors();
        services
            .AddOptions<CorsOptions>()
            .Configure<IOptions<HttpServerConfig>, IHostEnvironment>((o, srv, env)
                => ConfiguredCors(o, srv.Value.Cors, env));
    }

    public const string PolicyDefault = "Default";
    public const string PolicyControllers = "Controllers";
    public static void ConfiguredCors(this CorsOptions o, HttpServerConfig.CorsConfig config, IHostEnvironment env)
    {
        // With Enable false nothing is added, not even the default policy name.
        if (!config.Enable) return;
        o.DefaultPolicyName = PolicyDefault;

        var isAllowAll = (env.IsDevelopment() && config.AllowAllInDevelopment) || (!env.IsDevelopment() && config.AllowAllInRelease);

        // A configured "Default" entry takes precedence here; the loop below still adds it, and it
        // is allow-all because isAllowAll holds.
        if (isAllowAll && !config.Policies.ContainsKey(PolicyDefault))
        {
            o.AddDefaultPolicy(b => b.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader());
        }

        foreach (var (key, policy) in config.Policies)
        {
            o.AddPolicy(key, isAllowAll ? b => b.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()
                : b => BuildPolicyFromConfig(b, policy));
        }
    }

    private static void BuildPolicyFromConfig(CorsPolicyBuilder builder, HttpServerConfig.CorsConfig.PolicyConfig config)
    {
        // AllowAnyOrigin wins over the origin list, and an explicit list also turns on
        // credentials. An empty list with no flag adds no origin rule. Methods and headers follow
        // the same pattern but without credentials.
        if (config.AllowAnyOrigin.GetValueOrDefault())
        {
            builder.AllowAnyOrigin();
        }
        else if (config.AllowOrigin.Any())
        {
            builder.WithOrigins(config.AllowOrigin.ToArray()).AllowCredentials();
        }

        if (config.AllowAnyMethod.GetValueOrDefault())
        {
            builder.AllowAnyMethod();
        }
        else if (config.AllowMethod.Any())
        {
            builder.WithMethods(config.AllowMethod.ToArray());
        }

        if (config.AllowAnyHeader.GetValueOrDefault())
        {
            builder.AllowAnyHeader();
        }
        else if (config.AllowHeader.Any())
        {
            builder.WithHeaders(config.AllowHeader.ToArray());
        }
    }
}
