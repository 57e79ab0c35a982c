#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using Alvezo.GHub.Sdk.Models;
using Alvezo.Permission.Shared;

namespace Alvezo.GHub.Sdk;


/// <summary>
/// A container for the service configuration name from the GHub SDK.
/// </summary>
public static class GHubServiceConfigBuilderAppConstants
{
    /// <summary>
    /// Null until Initialize runs, then fixed for the life of the process; no reset path is shown.
    /// </summary>
    private static string? _serviceConfigName;

    /// <summary>
    /// Gets a value indicating whether the instance has been set.
    /// </summary>
    public static bool IsSet => _serviceConfigName != null;

    /// <summary>
    /// Gets the name of the GHub service configuration. Throws if it has not been initialized.
    /// </summary>
    public static string ServiceConfigName => _serviceConfigName ?? throw new InvalidOperationException("Service config name has not been initialized.");

    /// <summary>
    /// Initializes the service configuration name. Throws if called more than once.
    /// </summary>
    /// <param name="serviceConfigName">The name of the service configuration to initialize.</param>
    /// <exception cref="InvalidOperationException">Thrown if the service config name is already initialized.</exception>
    public static void Initialize(string serviceConfigName)
    {
        // Sets the name only if it is still null, as one atomic step, so when two threads race
        // exactly one wins and the other throws.
        if (Interlocked.CompareExchange(ref _serviceConfigName, serviceConfigName, null) != null)
        {
            throw new InvalidOperationException("SserviceConfigName has already been initialized.");
        }
    }
}

/// <summary>
/// Collects service registration details and turns them into a GHubServiceConfig. Only one builder
/// can be created per process, because the constructor initializes the shared config name.
/// </summary>
public class GHubServiceConfigBuilder
{
    public string Type { get; }
    public string Name { get; }
    public string? FourCC { get; private set; }
    public string Version { get; }
    public string? APIurl { get; private set; }
    public string ConfigServiceName { get; init; }
    public List<UIParameter>? UIParams { get; private set; }
    public ProxyParameter? ProxyParams { get; private set; }
    public Guid? AccessPermission { get; private set; }
    public IReadOnlyList<PermissionDTO> Permissions { get; private set; } = Array.Empty<PermissionDTO>();

    /// <summary>
    /// Throws on empty type, name or version. serviceConfigStorageName is not checked, and a null
    /// value leaves the shared name unset.
    /// </summary>
    public GHubServiceConfigBuilder(string serviceConfigStorageName, string type, string name, string version)
    {
        if (string.IsNullOrEmpty(type)) throw new ArgumentException("'type' cannot be null or empty.", nameof(type));
        if (string.IsNullOrEmpty(name)) throw new ArgumentException("'name' cannot be null or empty.", nameof(name));
        if (string.IsNullOrEmpty(version)) throw new ArgumentException("'version' cannot be null or empty.", nameof(version));

        ConfigServiceName = serviceConfigStorageName;
        // Runs before the fields are assigned, so a second builder in the same process throws here
        // and is never returned.
        GHubServiceConfigBuilderAppConstants.Initialize(ConfigServiceName);
        this.Type = type;
        this.Name = name;
        this.Version = version;
        this.UIParams = new List<UIParameter>();
        // UIParams and ProxyParams start out as non-null empty values; the With methods below can
        // set them back to null.
        this.ProxyParams = new ProxyParameter();
    }

    public GHubServiceConfigBuilder WithFourCC(string fourCC)
    {
        this.FourCC = fourCC;
        return this;
    }
    public GHubServiceConfigBuilder WithAPIurl(string apiUrl)
    {
        this.APIurl = apiUrl;
        return this;
    }

    public GHubServiceConfigBuilder WithUIParams(List<UIParameter>? uiParams)
    {
        // A null list is stored as given and passed on to Build unchanged.
        this.UIParams = uiParams;
        return this;
    }

    public GHubServiceConfigBuilder WithPermissions(IEnumerable<PermissionDTO> permissions)
    {
        // Copies the sequence, so later changes to the caller's collection do not reach the built
        // config.
        Permissions = permissions.ToList().AsReadOnly();
        return this;
    }

    public GHubServiceConfigBuilder WithProxyParams(ProxyParameter? proxyParams)
    {
        this.ProxyParams = proxyParams;
        return this;
    }

    public GHubServiceConfigBuilder WithAccessPermission(Guid accessPermission)
    {
        this.AccessPermission = accessPermission;
        return this;
    }

    public GHubServiceConfig Build()
    {
        // FourCC and UIParams can still be null at this point, even though the record declares
        // them non-nullable; nothing here checks that they were set.
        return new GHubServiceConfig(Type, Name, FourCC, Version, UIParams, ProxyParams, APIurl, Permissions, AccessPermission);
    }
}
