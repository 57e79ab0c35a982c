/*
 * Sets up the web application: it registers services, builds the request pipeline and configures
 * the host. RegisterServices adds default services, options bound from configuration, MVC, API
 * versioning and Swagger generation. ConfigureServices then reads the bound ApiConfig and inserts
 * Swagger, MVC and endpoint middleware by priority into the ordered pipeline. Set should run
 * before RegisterServices, because the version info is passed to the default services there and
 * read later when versioning options are built.
 */
namespace Alvezo.Modules.Registration.DefaultConfigurations;

using System;
using System.Linq;
using System.Text.Json.Serialization;
using Alvezo.Modules;
using Alvezo.Modules.DefaultServices.Ports;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using static Alvezo.Shared.Modules.Enumerations.PipelinePriorityExtensions;

public class DefaultConfiguration : IModuleService, IModuleServiceConfiguration, IModuleServiceRegistration, IModuleHostConfiguration, IVersionConfiguration {
    /// <summary>
    /// Stays Invalid until Set is called; the versioning defaults below cope with its -1
    /// components.
    /// </summary>
    public ProductVersionInfo ProductVersionInfo { get; set; } = Alvezo.Modules.ProductVersionInfo.Invalid;

    private static void RegisterApiConfig(IServiceRegistration serviceRegistration, IServiceCollection services) {
        // Binding ApiConfig here is what lets ConfigureServices read it later through
        // IOptions<ApiConfig>.
        var configSection = serviceRegistration.Configuration.GetSection(ApiConfig.RootKey);
        services.Configure<ApiConfig>(configSection);
    }

    private static void ConfigureHttpServer(IServiceRegistration reg) {
        IServiceCollection services = reg.Services;

        // Binds the whole HttpServer section, including the CORS settings, onto HttpServerConfig.
        services.AddOptions<HttpServerConfig>()
            .Bind(reg.Configuration.GetSection(HttpServerConfig.RootKey));

        services.AddConfiguredCors();
    }

    /// <summary>
    /// Default services and logger, API and HTTP server settings, MVC with the framework's own
    /// controllers (the pipeline's UseMvc needs the non-endpoint router enabled), API versioning
    /// with its explorer, and Swagger documents per API version.
    /// </summary>
    public void RegisterServices(IServiceRegistration serviceRegistration) {
        var services = serviceRegistration.Services;
        BaseServicesRegistration.RegisterDefaultServices(services, ProductVersionInfo);
        BaseServicesRegistration.RegisterLogger(serviceRegistration, services);
        RegisterApiConfig(serviceRegistration, services);
        ConfigureHttpServer(serviceRegistration);

        services.AddMvc(o => o.EnableEndpointRouting = false)
            .AddApplicationPart(typeof(DefaultConfiguration).Assembly)
            .AddJsonOptions(o => o.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()));
        services.AddApiVersioning(ConfigureOptions);
        services.AddVersionedApiExplorer(o => {
            // Group names are the version with a 'v' prefix; the Swagger UI loop uses them in the
            // JSON path and, upper-cased, as the title.
            o.GroupNameFormat = "'v'VVV";
            o.SubstituteApiVersionInUrl = true;
        });
        services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerOptions>();
        services.AddSwaggerGen(o => o.DocumentFilter<FilterInfoControllerVersionInfoDocumentFilter>());
    }

    public void ConfigureServices(IServiceConfiguration serviceConfiguration) {
        var requestPipeline = serviceConfiguration.RequestPipeline;

        // The null-coalescing guards against a null options value, so a fresh ApiConfig decides
        // HideSwagger instead.
        ApiConfig apiConfig = serviceConfiguration.ApplicationServices.GetRequiredService<IOptions<ApiConfig>>().Value ?? new();

        requestPipeline.UseRouting();

        bool isSwaggerEnabled = !apiConfig.HideSwagger;

        if (isSwaggerEnabled) {
            // Placed before the Routing priority, so the Swagger JSON and UI handlers sit ahead of
            // routing in the pipeline.
            requestPipeline.Insert(PipelinePriority.Routing.Before(100), (app) => {
                app.UseSwagger();
                app.UseSwaggerUI(c => {
                    c.DocExpansion(Swashbuckle.AspNetCore.SwaggerUI.DocExpansion.None);
                    // Resolved inside the UI setup callback, so the versions are read when the
                    // pipeline is built rather than at registration.
                    var provider = app.ApplicationServices.GetRequiredService<IApiVersionDescriptionProvider>();

                    var apiVersionDescriptions = provider.ApiVersionDescriptions;

                    DefaultConfigurationHelpers.SetStaticApiVersionInfo(ProductVersionInfo, apiVersionDescriptions, app.ApplicationServices);

                    // Endpoints are added in reverse of the provider's order; the Swagger UI opens
                    // the first endpoint added, so the provider's last version is shown first,
                    // e.g. "V2" before "V1".
                    foreach (var description in Enumerable.Reverse(apiVersionDescriptions)) {
                        c.SwaggerEndpoint($"/swagger/{description.GroupName}/swagger.json", $"{description.GroupName.ToUpperInvariant()}");
                    }
                });
            });
        }
        // UseMvc works only because RegisterServices turned endpoint routing off.
        requestPipeline.Insert(PipelinePriority.Mvc, (app) => app.UseMvc());

        requestPipeline.Insert(PipelinePriority.Endpoints, (app) => app.UseEndpoints(endpoints => {
            // Map API Controllers
            var controllersBuilder = endpoints.MapControllers();

            // The controllers policy takes precedence; the default policy is the fallback, and
            // with neither configured the controllers get no CORS requirement.
            if (app.IsPolicyConfigured(CorsConfigurator.PolicyControllers)) {
                controllersBuilder.RequireCors(CorsConfigurator.PolicyControllers);
            }
            else if (app.IsPolicyConfigured(CorsConfigurator.PolicyDefault)) {
                controllersBuilder.RequireCors(CorsConfigurator.PolicyDefault);
            }
        }));
    }
    /// <summary>
    /// IVersionConfiguration hook; call it before RegisterServices so the real version reaches the
    /// default services.
    /// </summary>
    public void Set(ProductVersionInfo info) => this.ProductVersionInfo = info;

    public void ConfigureHost(IHostConfiguration configuration) {
        configuration.HostBuilder.ConfigureWebHost(webHost => {
            webHost.UseKestrel(); // Kestrels muss explizit activiert werden!
            webHost.UseUrls(); // Default Wert wird in der Appsettings.json konfiguriert
        });
    }

    private void ConfigureOptions(ApiVersioningOptions options) {
        var defaultApiVersion = ProductVersionInfo.Default;
        // -1 marks an unset component. For example, a default of 2 with minor -1 gives version
        // 2.0, and Invalid with both -1 gives 1.0.
        int major = defaultApiVersion.Major != -1 ? defaultApiVersion.Major : 1;
        int minor = defaultApiVersion.Minor != -1 ? defaultApiVersion.Minor : 0;

        options.DefaultApiVersion = new ApiVersion(major, minor);
        // Requests that name no version are routed to this default.
        options.AssumeDefaultVersionWhenUnspecified = true;
        // Responses advertise the supported API versions.
        options.ReportApiVersions = true;
    }
}
