/*
 * Declares a registry of plugin-loader clients keyed by Guid, which creates clients from
 * registration parameters, lists and looks them up, and raises connect and disconnect events.
 */
using System.Diagnostics.CodeAnalysis;
using PluginLoader;

namespace MeldaTro.Api.Interfaces;

public interface IPluginLoaderClientManager
{
    event ClientConnectedEventHandler? OnBeforeClientConnected;
    event ClientConnectedEventHandler? OnClientConnected;

    event ClientDisconnectedEventHandler? OnClientDisconnected;
    event ClientDisconnectedEventHandler? OnBeforeClientDisconnected;
    
    IReadOnlyList<KeyValuePair<Guid, IPluginLoaderClient>> ConnectedClients { get; }
    
    IPluginLoaderClient ClientConnected(Guid id, RegisterParameters parameters);

    /// <summary>
    /// A true result promises a non-null client through NotNullWhen.
    /// </summary>
    bool TryGetPluginLoaderClient(Guid id, [NotNullWhen(true)] out IPluginLoaderClient? pluginLoaderClient);
}
