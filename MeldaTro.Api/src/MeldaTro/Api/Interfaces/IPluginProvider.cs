using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.Extensions.DependencyInjection;
using PluginLoader;
using PluginLoader.MeldaTro;
using Models;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// One provider per plugin type. It supplies the plugin type, registration info, default settings
/// and feedback.
/// </summary>
public interface IPluginProvider
{
    /// <summary>
    /// Returns the Type object of IPlugin to its ModuleProvider
    /// </summary>
    /// <returns>Type of IPlugin</returns>
    Type GetPluginType();

    /// <summary>
    /// Returns the all necessary information to (register it) to plugin-loader
    /// </summary>
    /// <returns>plugin data</returns>
    Models.PluginLoader.RemotePluginInfo GetPluginInfo();

    /// <summary>
    /// Returns a default settings for this plugin.
    /// </summary>
    /// <returns>default settings for each specific plugin</returns>
    IBasePluginSettings GetPluginDefaultSettings();

    /// <summary>
    /// Channel used to report connection status for given settings.
    /// </summary>
    IFeedbackChannel GetFeedbackChannel();

    /// <summary>
    /// Optional hook to register services. The default adds nothing.
    /// </summary>
    void ConfigureServices(IServiceCollection services)
    {
    }

    /// <summary>
    /// Optional hook that runs with the built application. The default does nothing.
    /// </summary>
    void Configure(IPluginLoaderApplication app)
    {
    }
}

public interface IFeedbackChannel
{
    /// <summary>
    /// Returns the connection status, optional camera heads and optional extra strings. Both lists
    /// may be null.
    /// </summary>
    Task<(ConnectionSettingsFeedback.Types.CameraConnectionStatus, List<CameraHead>?, IEnumerable<string>?)>
        GetConnectionFeedbackAsync(IBasePluginSettings pluginSettings);
}
