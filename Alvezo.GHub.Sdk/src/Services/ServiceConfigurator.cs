using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Services;

/// <summary>
/// Provisions a service for the hub (--generate-service-token): signs the user in, asks the hub for
/// a service token for the service's ID and stores ID, hub URL and token where GetConfigAsync reads them.
/// </summary>
public class ServiceConfigurator(IGIdentityClient identityClient, IGHubServiceConfigStorage storage, ILogger<ServiceConfigurator> logger) : IServiceConfigurator
{
    public async Task ConfigureAsync(ServiceConfigParameters parameters)
    {
        var gHubUrl = parameters.GHubUrl.TrimEnd('/');
        if (!await identityClient.IsGHubUrlValidAsync(gHubUrl))
            logger.LogErrorAndThrow("ConfigureService failed. {0}", $"Hub not reachable at '{gHubUrl}'");

        // The path GetConfigAsync reads from once the service's config name is set.
        var path = GHubServiceConfigBuilderAppConstants.IsSet
            ? GHubServiceConfigStorage.GetServiceIdProgramDataPath(GHubServiceConfigBuilderAppConstants.ServiceConfigName)
            : parameters.ServicePath;

        GHubServiceRegistrationOptions config;
        try
        {
            config = await storage.GetConfigAsync(path);
        }
        catch (Exception)
        {
            config = storage.CreateConfig(Guid.Empty, gHubUrl, string.Empty);
        }
        storage.SetServiceID(config, parameters.Service4cc, parameters.RefreshServiceID);

        var accessToken = await identityClient.GetAccessTokenAsync(gHubUrl, parameters.User, parameters.Password);
        var serviceToken = await identityClient.GetServiceTokenAsync(gHubUrl, accessToken, config.Id.ToString());
        if (string.IsNullOrEmpty(serviceToken))
            logger.LogErrorAndThrow("ConfigureService failed. {0}", "No service token received");

        config.GHubHost = gHubUrl;
        config.Token = serviceToken;
        config.NoHub = false;
        await storage.SaveConfigAsync(config, path);
        logger.LogInformation("Service {Id} configured for {Url}", config.Id, gHubUrl);
    }
}
