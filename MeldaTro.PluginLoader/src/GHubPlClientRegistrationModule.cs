using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Utils;
using Alvezo.Modules;
using Alvezo.Permission.Shared;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;

namespace MeldaTro.PluginLoader;

/// <summary>
/// Hub registration module for the host service; all registration data is built once in the static
/// constructor.
/// </summary>
public class GHubPlClientRegistrationModule : GHubSdkModule
{
    private static readonly GHubServiceConfig ServiceConfig;

    private static ProductVersionInfo Version;

    /// <summary>
    /// Initializes a new instance of the <see cref="GHubPlClientRegistrationModule"/> class.
    /// </summary>
    /// <param name="logger">Instance of the ILogger.</param>
    /// <param name="connection">The active tcp connection instance.</param>
    public GHubPlClientRegistrationModule(ILogger<GHubPlClientRegistrationModule> logger, IHubConnection connection)
        : base(logger, connection) { }

    /// <summary>
    /// Initializes the module and registers its services.
    /// </summary>
    /// <param name="init">Represents the module initialization instance</param>
    public static void InitializeModule(IModuleInitialization init)
    {
        // Registers with the hub using the static ServiceConfig; this module adds no services of
        // its own.
        InitializeModule(init, ServiceConfig);

        init.ConfigureServices(config =>
        {
        });
    }

    public static CommandLineParseResult ParseCommandLine(IModuleInitializationBase init)
    {
        return GHubSdkModule.ParseCommandLine(init);
    }

    /// <summary>
    /// Runs once, before any static member is first used, so ServiceConfig is always set when
    /// InitializeModule reads it. Version must be assigned before ServiceConfig because the builder
    /// reads Version.Product.Name and Version.ProductVersion.
    /// </summary>
    static GHubPlClientRegistrationModule()
    {
        Version = new ProductVersionInfo(new ProductName("PluginLoader"), ProductVersion.FromFile, new DefaultApiVersion("1.0"), new AppDescription("Alvezo PluginLoader"));
        ServiceConfig = new GHubServiceConfigBuilder("PluginLoader", PredefinedServiceTypes.Backend.ToString(), Version.Product.Name, Version.ProductVersion.ToString())
            .WithFourCC("GBPL")
            .WithPermissions(GetServicePermissions())
            .Build();
    }

    /// <summary>
    /// Retrieves the service permissions for this module.
    /// </summary>
    /// <returns>An enumerable collection of <see cref="PermissionDTO"/> objects representing the service permissions.</returns>
    public static IEnumerable<PermissionDTO> GetServicePermissions()
    {
        // Empty, so the registration built in the static constructor declares no permissions.
        return
        [
        ];
    }

    /// <summary>
    /// Retrieves the list of resource permissions.
    /// </summary>
    /// <returns>An enumerable collection of ResourcePermissionDTO objects representing the resource permissions.</returns>
    public static IEnumerable<ResourcePermissionDTO> GetServiceResourcePermissions()
    {
        return
        [
        ];
    }

    /// <summary>
    /// Retrieves the service resources required by the module.
    /// </summary>
    /// <returns>An enumerable collection of service resources.</returns>
    public static IDictionary<string, List<KeyValuePair<string, ResourceRegister>>> GetServiceResources()
    {
        return new Dictionary<string, List<KeyValuePair<string, ResourceRegister>>>
        {
        };
    }
}
