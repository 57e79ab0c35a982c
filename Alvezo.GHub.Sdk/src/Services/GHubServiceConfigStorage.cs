/*
 * Loads and saves a service's registration options, split across two stores. The service ID is
 * kept as plain JSON in serviceID.json through IFileSystem, and the other options are kept in
 * serviceConfig.json through ISecureStorage. SaveConfigAsync writes both files. GetConfigAsync
 * reads both back and replaces the Id stored in the config file with the one from the ID file, so
 * the ID file decides the ID. Both file locations come from one optional path. Without a path, the
 * ID file goes next to the calling assembly and the config file uses a bare relative name.
 */
using System.Reflection;
using System.Text.Json;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Alvezo.Modules.Feature.SecureStorage;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Services;

public class GHubServiceConfigStorage:IGHubServiceConfigStorage
{
    private const string ServiceIDFileName = "serviceID.json";
    private const string ServiceConfigFileName = "serviceConfig.json";

    private readonly ILogger logger;
    private readonly ISecureStorage secureStorage;
    private readonly IFileSystem fileSystem;

    public GHubServiceConfigStorage(ILogger<GHubServiceConfigStorage> logger, 
        ISecureStorage secureStorage, IFileSystem fileSystem)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.secureStorage = secureStorage ?? throw new ArgumentNullException(nameof(secureStorage));
        this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));

    }

    /// <summary>
    /// Only builds the options object; nothing is stored until SaveConfigAsync is called.
    /// </summary>
    public GHubServiceRegistrationOptions CreateConfig(Guid serviceID, string gHubUrl, string serviceToken)
    {
        var config = new GHubServiceRegistrationOptions
        {
            Id = serviceID,
            GHubHost = gHubUrl,
            Token = serviceToken
        };

        return config;
    }

    /// <summary>
    /// Derives the ID from the service 4cc through Guids.CreateServiceId, the same helper
    /// SetServiceID uses, then delegates to the Guid overload.
    /// </summary>
    public GHubServiceRegistrationOptions CreateConfig(string gHubUrl, string serviceToken, string service4cc)
    {
        var serviceId = Guids.CreateServiceId(service4cc);
         return CreateConfig(serviceId,gHubUrl, serviceToken);
    }
    
    /// <summary>
    /// Builds the machine-wide application data folder plus Alvezo and the service name, and
    /// creates it if absent, so callers always get an existing folder. CreateDirectory also creates
    /// any missing parent folders, and this side effect happens even when the caller only reads.
    /// </summary>
    internal static string GetServiceIdProgramDataPath(string serviceName)
    {

        var srv_config_dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alvezo", serviceName);
        // create if not exists
        if(!Directory.Exists(srv_config_dir))
        {
            Directory.CreateDirectory(srv_config_dir);
        }
        return srv_config_dir;
        
    }
    
    public async Task<GHubServiceRegistrationOptions> GetConfigAsync(string? path = null)
    {
        // Only a null path picks up the app-constants folder. An explicit empty string skips it
        // and falls through to the assembly-directory and relative-name defaults.
        if (path==null && GHubServiceConfigBuilderAppConstants.IsSet)
        {
            path = GetServiceIdProgramDataPath(GHubServiceConfigBuilderAppConstants.ServiceConfigName);
        }
        
        var serviceId = await GetServiceIDFromFile(path);
        // A missing, unreadable or unparsable ID file all come back as Guid.Empty from
        // GetServiceIDFromFile, so each of them reaches this error path before the config file is
        // touched.
        if (serviceId == Guid.Empty)
        {
            logger.LogErrorAndThrow("Service ID is not set. Service will run in standalone mode.");
        }
        
        // A null path is treated like an empty one, as for the ID file, so the config file is the
        // one a save with an empty service path writes.
        var configFile = GetConfigFileName(path ?? string.Empty);
       
        logger.LogInformation($"GetConfig. Service config file: {configFile}");
        
        // Errors raised inside this block, including those reported through LogErrorAndThrow, are
        // also logged by the catch below and rethrown unchanged.
        try
        {
            var fileExists = await secureStorage.FileExistsAsync(configFile);
            if (!fileExists)
            {
                logger.LogErrorAndThrow("GetConfig {0}", $"No service configuration file found: {configFile}");
            }
            // serviceConfig.json is already decrypted to the secure storage file system 
            var fileContent = await secureStorage.ReadAllTextAsync(configFile);

            // Deserialization uses default options, so property names must match the model's
            // casing exactly. A file holding the JSON literal null gives a null result and takes
            // the branch below.
            var serviceConfig = JsonSerializer.Deserialize<GHubServiceRegistrationOptions>(fileContent);
            if (serviceConfig == null)
            {
                logger.LogErrorAndThrow("GetConfig {0}", $"Failed to parse service configuration file: {configFile}");
            }
            // set the service id
            serviceConfig.Id = serviceId;

            return serviceConfig;
        }
        catch (Exception ex)
        {
            logger.LogError($"GetConfig. Failed to get service configuration file: {configFile}. {ex}");
            throw;
        }
    }

    public async Task SaveConfigAsync(GHubServiceRegistrationOptions serviceConfig, string? path = null)
    {
        // Unlike GetConfigAsync, a null path is not replaced by the app-constants folder here.
        // Saving and loading without a path therefore only meet the same files when
        // GHubServiceConfigBuilderAppConstants is not set.
        var serviceId = serviceConfig.Id;
        
        var configFile = GetConfigFileName(path ?? string.Empty);

        logger.LogInformation($"SaveConfig. Service config file {configFile}");

        try
        {
            // Save ServiceId to file
            var serviceIdModel = new ServiceIDHolder(serviceId);

            var jsonSerivceIdContent = JsonSerializer.Serialize(serviceIdModel,
                new JsonSerializerOptions { WriteIndented = true });

            // The ID file is written first. If this throws, the config write below never runs; if
            // the later write fails instead, a new ID file is left beside the old config.
            await fileSystem.WriteAllTextAsync(GetServiceIDFileName(path), jsonSerivceIdContent);

            // save the config itself to the secure storage
            var jsonContent = JsonSerializer.Serialize(serviceConfig,
                new JsonSerializerOptions { WriteIndented = true });

            await secureStorage.WriteAllTextAsync(configFile, jsonContent);
        }
        catch (Exception ex)
        {
            logger.LogError($"SaveConfig. Failed to save the service configuration file {configFile}. {ex}");
            throw;
        }
    }

    public void SetServiceID(GHubServiceRegistrationOptions serviceConfig, string service4cc, bool refresh)
    {
        // create serviceId based on the service 4cc
        if (serviceConfig.Id == Guid.Empty | refresh)
        {
            serviceConfig.Id = Guids.CreateServiceId(service4cc);
        }
    }

    /// <summary>
    /// A bad ID file never throws from here: a missing file, a null JSON payload and any read or
    /// parse exception (which is logged) all return Guid.Empty.
    /// </summary>
    private async Task<Guid> GetServiceIDFromFile(string? path = null)
    {
        var pathToFile = GetServiceIDFileName(path);
        try
        {
            if (fileSystem.FileExists(pathToFile) == false)
            {
                return Guid.Empty;
            }
            
            var modelJsonContent = await fileSystem.ReadAllTextAsync(pathToFile);
            var serviceIdHolder = JsonSerializer.Deserialize<ServiceIDHolder>(modelJsonContent);
            if (serviceIdHolder == null)
            {
                return Guid.Empty;
            }
            return serviceIdHolder.ServiceID;
        }
        catch (Exception ex)
        {
            logger.LogError($"GetServiceIDFromFile. Failed to load ServiceID from {pathToFile}. {ex}");
        }
        return Guid.Empty;


    }

    private string GetServiceIDFileName(string? path = null)
    {
        var basePath = path;
        if (string.IsNullOrEmpty(path))
        {
            // With no path, the ID file sits next to the calling assembly's file. If Location is
            // empty, GetDirectoryName yields null and the bare file name below is used, resolved
            // against the current directory.
            var curr_assembly_path = Assembly.GetCallingAssembly().Location;
            basePath = Path.GetDirectoryName(curr_assembly_path);
        }
        if (string.IsNullOrEmpty(basePath))
        {
            return ServiceIDFileName;
        }
        return Path.Combine(basePath, ServiceIDFileName);
    }
    
    /// <summary>
    /// Places the config under a folder named after the ID's default hyphenated string form, giving
    /// a path such as the GUID text followed by serviceConfig.json.
    /// </summary>
    private string GetConfigFileName(Guid serviceId)
    {
        return Path.Combine(serviceId.ToString(), ServiceConfigFileName);
    }
    
    private string GetConfigFileName(string path)
    {
        return Path.Combine(path, ServiceConfigFileName);
    }
    
    /// <summary>
    /// Serialized with default options as an object with a single ServiceID property, which
    /// GetServiceIDFromFile reads back with the same casing.
    /// </summary>
    private record ServiceIDHolder(Guid ServiceID);

}
