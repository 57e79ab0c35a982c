/*
 * Registers the gateway's controller implementations, authorization, JSON and exception-handling
 * settings into dependency injection, and can add a development CORS header to the request
 * pipeline. InitializeModule hands RegisterServices and Configure to the module host.
 * RegisterServices reads configuration into the static fields, and Configure and the authorization
 * assertion read them later. Configure therefore relies on RegisterServices having run first;
 * otherwise corsDevOrigin is still null and no header is added. The fields are static, so the
 * whole process shares them. Without an IConfiguration the defaults stay: hub connection disabled,
 * certificate authentication off, no CORS origin.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using GHub.Identity.Api;
using GHub.Identity.Api.Filters;
using Alvezo.Apis.MicroUiConfig;
using Alvezo.Apis.RemotePluginManagement;
using Alvezo.Apis.SystemInfoData;
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Filters;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.Shared.Modules.Interfaces;
using LiteDB;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;
using Microsoft.Extensions.Options;
using MeldaTro.Gateway.Controllers;
using RemotePluginGateway.Controllers.OperationFeatures;

namespace RemotePluginGateway.Controllers.Modules;

public class ApiHostModule : IMainBase
{
    private const string AllowDevelopmentLocalhost = "_allowDevelopmentLocalhost";

    // CORS development origin, read from configuration
    // e.g. http://localhost:5173 - in production leave the setting empty
    private static string? corsDevOrigin = null;

    /// <summary>
    /// Defaults to true, the same fallback used when the DisableHubConnection setting is missing.
    /// </summary>
    private static bool disableHubConnectionFlag = true;

    private static bool isCertAuthEnabled = false;

    private static void RegisterServices(IServiceRegistration reg)
    {
        var services = reg.Services;
#pragma warning disable ASP0000
        var provider = services.BuildServiceProvider();
        var cfg = provider.GetService<IConfiguration>();
#pragma warning restore ASP0000 // this is valid, since we do not use the provider to get substantial services but only for configuration values
        if (cfg != null)
        {
            var featureMgmt = cfg.GetSection("FeatureManagement");
            disableHubConnectionFlag = featureMgmt.GetValue("DisableHubConnection", true);
            isCertAuthEnabled = IsCertificateAuthenticationEnabled(cfg);
            corsDevOrigin = cfg.GetValue<string>("Cors:DevOrigin");
        }

        services.AddHttpContextAccessor();

        // add controllers that are (or will be) implemented in this assembly
        reg.Services.AddScoped<ISetupEditModeController, SetupEditModeApi>()
                .AddScoped<IMediaChannelsController, MediaChannelsApiController>()
                .AddScoped<IModulesController, ModulesApiController>()
                .AddScoped<IPluginLoadersController, PluginLoadersApiController>()
                .AddScoped<IPluginsController, PluginsApiController>()
                .AddScoped<IHistoryController, HistoryApiController>()
                .AddScoped<IMuiController, MuiApiController>()
                .AddScoped<IVersionsController, VersionsApiController>()
            ;

        // Trace of the fallback policy. With the hub disabled and certificate auth on, it uses the
        // Certificate scheme and requires an authenticated user. With the hub disabled and
        // certificate auth off, it uses Bearer, but the assertion is always true, so anonymous
        // requests pass. With the hub enabled, it uses Bearer and requires authentication whatever
        // the certificate setting is.
        var authBuilder = reg.Services.AddAuthorizationBuilder();
        // fallback policy: require an authenticated user, unless the hub connection is disabled and certificate authentication is off
        // (without the hub the user comes from the client certificate, not from the default Bearer scheme)
        authBuilder.SetFallbackPolicy(new AuthorizationPolicyBuilder(disableHubConnectionFlag && isCertAuthEnabled ? "Certificate" : "Bearer")
                        .RequireAssertion(context => disableHubConnectionFlag
                            ? isCertAuthEnabled ?
                              context.User?.Identity?.IsAuthenticated ?? false
                              : true
                            : context.User?.Identity?.IsAuthenticated ?? false)
                        .Build());

        // register policy to check permission
        services.AddSingleton<IPermissionCheckPolicy>(_ => new FeatureFlagPermissionCheckPolicy(!disableHubConnectionFlag));

        // Both operation features are registered scoped, so each request resolves its own
        // instances.
        services.AddScoped<IRequireSetupAccessOperationFeature, OperationFeatures.RequireSetupAccessOperationFeature>();
        services.AddScoped<IGeneratesHistoryEntryOperationFeature, OperationFeatures.GeneratesHistoryEntryOperationFeature>();

        // Enums in MVC JSON input and output are read and written as their names rather than as
        // numbers.
        services.Configure<JsonOptions>(o => o.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()));

        var loggerFactory = LoggerFactory.Create(l => l.AddConsole().AddDebug());
        var logger = loggerFactory.CreateLogger<ApiHostModule>();

        // UseExceptionHandler() without arguments, as added in FeatureExceptionHandler, reads
        // these options, so unhandled exceptions reach ApiExceptionHandler.HandleException.
        services.Configure<Microsoft.AspNetCore.Builder.ExceptionHandlerOptions>(o => { o.ExceptionHandler = ApiExceptionHandler.HandleException; });
        services.Configure<ApiExceptionHandlerOptions>(o => { o.UseDevelopmentResponse = false; });
        // This is the global LiteDB mapper, so the setting affects every mapping in the process:
        // empty strings are kept as empty strings instead of becoming null.
        BsonMapper.Global.EmptyStringToNull = false;
    }

    private static void Configure(IServiceConfiguration c)
    {
        // The header is only added when a development origin is configured; inserted at
        // PipelinePriority.First, it is set before the rest of the pipeline runs for each request.
        if (!String.IsNullOrEmpty(corsDevOrigin))
        {
            c.RequestPipeline.Insert(Alvezo.Shared.Modules.Enumerations.PipelinePriority.First, app =>
               app.Use((context, next) =>
               {
                   context.Response.Headers.AccessControlAllowOrigin = corsDevOrigin;
                   return next(context);
               }));
        }
    }

    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(RegisterServices);
        init.ConfigureServices(Configure);
    }

    /// <summary>
    /// Returns true only when HttpsDefault:UseCertificateAuthentication is exactly ForceUsage or
    /// NotInDev, compared case-sensitively; a missing section, a missing value or any other text,
    /// such as forceusage, gives false.
    /// </summary>
    private static bool IsCertificateAuthenticationEnabled(IConfiguration configuration)
    {
        if (configuration == null)
            return false;

        var httpsDefaultSection = configuration.GetSection("HttpsDefault");
        if (!httpsDefaultSection.Exists())
            return false;

        var useCertAuth = httpsDefaultSection.GetValue<string>("UseCertificateAuthentication");
        return useCertAuth == "ForceUsage" || useCertAuth == "NotInDev";
    }
}
