using Microsoft.Extensions.DependencyInjection;
using PluginLoader;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk.Exceptions;
using Version = Models.Version;

namespace MeldaTro.Sdk;

/// <summary>
/// Describes a plugin.
/// </summary>
public ref struct PluginDefinition(string displayName)
{
    public string DisplayName { get; set; } = displayName;
    /// <summary>
    /// Defaults used when the plugin leaves them unset: up to 16 instances, one image module, no
    /// input or output channels.
    /// </summary>
    public int MaxInstances { get; set; } = 16;
    public int MaxImageModules { get; set; } = 1;
    public int InputChannels { get; set; } = 0;
    public int OutputChannels { get; set; } = 0;

    /// <summary>
    /// Null UI fields are sent to the loader as empty strings.
    /// </summary>
    public string? UiApp { get; set; } = null;
    public string? UiModule { get; set; } = null;
    public string? UiComponent { get; set; } = null;
};

/// <summary>
/// The basis for building plugins.
/// </summary>
/// <typeparam name="TPlugin"></typeparam>
public abstract class PluginProviderBase<TPlugin> : IPluginProvider
{
    /// <summary>
    /// Called again on every info request, so each call should return fresh default settings.
    /// </summary>
    protected abstract IBasePluginSettings GetPluginDefaultSettings();
    protected abstract PluginDefinition GetPluginDefinition();

    /// <summary>
    /// Returns the plugin instance's declared type.
    /// </summary>
    /// <returns></returns>
    Type IPluginProvider.GetPluginType() => typeof(TPlugin);

    IBasePluginSettings IPluginProvider.GetPluginDefaultSettings() => GetPluginDefaultSettings();
    IFeedbackChannel IPluginProvider.GetFeedbackChannel() => GetFeedbackChannel();

    /// <summary>
    /// Gets information about this RemotePlugin.
    /// </summary>
    Models.PluginLoader.RemotePluginInfo IPluginProvider.GetPluginInfo()
    {
        var pluginDefinition = GetPluginDefinition();

        // A missing or blank display name stops the plugin info from being built.
        if (string.IsNullOrWhiteSpace(pluginDefinition.DisplayName))
            throw new MeldaTroSdkException("The plugin display name is required (DisplayName)");

        var pluginInfo = new Models.PluginLoader.RemotePluginInfo
        {
            DisplayName = pluginDefinition.DisplayName,
            Channels = new()
            {
                MaxInstances = pluginDefinition.MaxInstances,
                MaxImageModules = pluginDefinition.MaxImageModules,
                InputChannels = pluginDefinition.InputChannels,
                OutputChannels = pluginDefinition.OutputChannels
            },
            DefaultSettings = GetPluginDefaultSettings().ToString()!,
            UiApp = pluginDefinition.UiApp ?? string.Empty,
            UiModule = pluginDefinition.UiModule ?? string.Empty,
            UiComponent = pluginDefinition.UiComponent ?? string.Empty,

            FactoryName = GetType().FullName!,
            Version = GetType().Assembly.GetName().Version ?? new ()
        };

        return pluginInfo;
    }

    /// <summary>
    /// Null means the plugin offers no feedback channel.
    /// </summary>
    protected virtual IFeedbackChannel? GetFeedbackChannel() => null;

    void IPluginProvider.ConfigureServices(IServiceCollection services)
    {
        ConfigureServices(services);
    }

    void IPluginProvider.Configure(IPluginLoaderApplication app)
    {
        Configure(app);
    }

    /// <summary>
    /// Configures additional services required by this plugin.
    /// Override to add custom services to the DI container.
    /// </summary>
    public virtual void ConfigureServices(IServiceCollection services)
    {
        // Override in derived classes to add custom services
    }
    
    /// <summary>
    /// Configures the plugin application after services are built.
    /// Override to perform custom initialization.
    /// </summary>
    public virtual void Configure(IPluginLoaderApplication app)
    {
        // Override in derived classes for custom configuration
    }
}
