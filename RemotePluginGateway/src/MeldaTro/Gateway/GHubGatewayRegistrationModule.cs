/*
 * Registers the gateway as a service with the hub SDK. The static constructor runs once before
 * first use and builds the product version info and, from it, the service config: type, name,
 * version, FourCC, access permission and permission list. InitializeModule hands that config to
 * the base initialization and registers RegisterResourcesService as a singleton. It then starts
 * that single instance when the application services are configured. The resource and
 * resource-permission getters return empty collections.
 */
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Utils;
using Alvezo.Modules;
using Alvezo.Permission.Shared;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Pluginloader.Permissions;
using MeldaTro.Gateway.Service;

namespace MeldaTro.Gateway;

public class GHubGatewayRegistrationModule : GHubSdkModule
{
    private static readonly GHubServiceConfig ServiceConfig;
    private static ProductVersionInfo Version;

    static GHubGatewayRegistrationModule()
    {
        Version = new ProductVersionInfo(
            new ProductName("G-Core"),
            ProductVersion.FromFile,
            new DefaultApiVersion("1.0"),
            new AppDescription("Alvezo PluginLoader Gateway")
        );

        // Reads an optional appsettings.json from the assembly's directory, or from the current
        // directory when that cannot be found, with environment variables layered over it.
        IConfiguration configuration = new ConfigurationBuilder()
            .SetBasePath(new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory?.FullName ?? Directory.GetCurrentDirectory())
            .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true)
            .AddEnvironmentVariables()
            .Build();

        // Must follow the Version assignment, because it reads the product name and version from
        // it.
        ServiceConfig = new GHubServiceConfigBuilder(
           "G-Core",
           PredefinedServiceTypes.Gateway.ToString(),
           Version.Product.Name,
           Version.ProductVersion.ToString())
           .WithFourCC("GBGW")
           .WithAccessPermission(Guid.Parse("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e"))
           .WithPermissions(GetServicePermissions())
           .Build();
    }
    public GHubGatewayRegistrationModule(ILogger<GHubGatewayRegistrationModule> logger, IHubConnection connection) :
        base(logger, connection) { }

    public static void InitializeModule(IModuleInitialization init)
    {
        InitializeModule(init, ServiceConfig);
        init.RegisterServices(services =>
        {
            services.Services.AddSingleton<RegisterResourcesService>();
        });

        init.ConfigureServices(config =>
        {
            // Runs when services are configured, so the singleton registered above can be resolved
            // and started.
            var service = config.ApplicationServices.GetRequiredService<RegisterResourcesService>();
            service.Start();
        });
    }

    public static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
    {
        return GHubSdkModule.ParseCommandLine(init);
    }

    public static IEnumerable<PermissionDTO> GetServicePermissions()
    {
        return GatewayPermissions.All;
    }

    public IDictionary<string, List<KeyValuePair<string, ResourceRegister>>> GetServiceResources()
    {
        Dictionary<string, List<KeyValuePair<string, ResourceRegister>>> resources = [];

        return resources;
    }

    public static IEnumerable<ResourcePermissionDTO> GetServiceResourcePermissions()
    {
        var resourceRights = new List<ResourcePermissionDTO>();

        return resourceRights;
    }
}
