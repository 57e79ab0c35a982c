using System;
using System.Collections.Generic;

namespace MeldaTro.Api.Interfaces;

public interface IPluginLoader
{
    /// <summary>
    /// Registration info for every loaded plugin.
    /// </summary>
    IEnumerable<Models.PluginLoader.RemotePluginInfo> GetRemotePluginInfo();

    /// <summary>
    /// Returns the PluginProvider for a specified context since each plugin has its own API Version.
    /// </summary>
    /// <param name="pluginType">string to identify the plugin</param>
    /// <returns>The ModueteProvider of the plugin handler</returns>
    IPluginProvider GetPluginProvider(string pluginType);

    /// <summary>
    /// Binds the new instance to its send and push callbacks.
    /// </summary>
    IRemotePlugin CreateRemotePluginInstance(
        Models.PluginLoader.RemotePluginInfo info,
        Guid serialNumber,
        IPluginConfig pluginConfig,
        SendCommandDelegate sendDel,
        PushCommandDelegate pushDel);

    IEnumerable<string> EnumeratePlugins();
    Uri GetServerUrl();
    /// <summary>
    /// The same id is sent in the client id header.
    /// </summary>
    Guid GetClientId();
    string GetName();
    PluginLoader.GetPublicFileResult GetPublicFile(string path);
}

public interface IPluginLoaderApplication
{
    /// <summary>
    /// Service provider built from the registered services.
    /// </summary>
    IServiceProvider Services { get; }
}

/// <summary>
/// isReconnect is true when a connection is restored after a loss, not on the first connect.
/// </summary>
public delegate void ClientConnectedEventHandler(IPluginLoaderClient client, bool isReconnect);
public delegate void ClientDisconnectedEventHandler(IPluginLoaderClient client);
