/*
 * Keeps a cache of plugin loader details for the clients of a client manager. Connect events add
 * or refresh entries, and disconnect events remove them; the constructor subscribes to both events
 * and Dispose unsubscribes. Plugin types are filled in lazily on the first lookup, from the live
 * client's parameters. Enumeration walks the manager's connected clients and yields only those
 * that have a cached entry.
 */
using System.Collections.Concurrent;
using MeldaTro.Api.Interfaces;
using RemotePluginGateway.API.Service;
using Models.PluginLoader;
using MeldaTro.Gateway.Util;
using Google.Protobuf.Collections;

namespace RemotePluginGateway.Service;

public class PluginLoaderService : IPluginLoaderService, IDisposable
{
    private readonly IPluginLoaderClientManager _clientManager;
    /// <summary>
    /// Keyed by client Id; written by the event handlers and read by lookups and enumeration.
    /// </summary>
    private ConcurrentDictionary<Guid, PluginLoaderInfo> _pluginLoaders = new ConcurrentDictionary<Guid, PluginLoaderInfo>();

    public PluginLoaderService(IPluginLoaderClientManager clientManager)
    {
        _clientManager = clientManager;
        _clientManager.OnClientConnected += UpdateClientInfo;
        _clientManager.OnClientDisconnected += ForgetPluginLoader;
    }

    public IAsyncEnumerable<PluginLoaderInfo> ConnectedPluginLoaders => EnumerateConnectedPluginLoaderInfos();

    public void ForgetPluginLoader(IPluginLoaderClient client)
    {
        _pluginLoaders.TryRemove(client.Id, out var _);
    }

    public ValueTask<PluginLoaderInfo?> GetConnectedPluginLoaderInfo(Guid id)
    {
        if (!_pluginLoaders.TryGetValue(id, out var info))
        {
            return ValueTask.FromResult<PluginLoaderInfo?>(null);
        }

        // An empty plugin-type map is taken to mean the types were not fetched yet, so a loader
        // that reports no types is fetched again on every call.
        if (info.PluginTypes.Any())
        {
            return ValueTask.FromResult(info)!;
        }

        return new ValueTask<PluginLoaderInfo?>(FetchPluginLoaderPluginTypes(info));
    }

    private void UpdateClientInfo(IPluginLoaderClient client, bool isReconnect)
    {
        PeerStringUtil.TryParsePeer(client.Parameters.Peer, out string? _, out var host, out var port);

        if (!_pluginLoaders.TryGetValue(client.Id, out var info))
        {
            info = new PluginLoaderInfo(client.Id, client.Parameters.Name, client.Parameters.ClientVersion)
            {
                Host = host,
                Port = port
            };

            _pluginLoaders.TryAdd(client.Id, info);
        }
        else
        {
            // A reconnect updates the existing entry in place, keeping its version and any plugin
            // types already fetched.
            info.Name = client.Parameters.Name;
            info.Host = host;
            info.Port = port;
        }
    }

    private Task<PluginLoaderInfo?> FetchPluginLoaderPluginTypes(PluginLoaderInfo info)
    {
        if (_clientManager.TryGetPluginLoaderClient(info.Id, out var client))
        {
            var pluginTypes = client.Parameters.PluginTypes.Value;
            // Keyed by factory name; ToDictionary throws if two reported types share a factory
            // name.
            info.PluginTypes = pluginTypes.ToDictionary(e => e.FactoryName, e => e);

            return Task.FromResult<PluginLoaderInfo?>(info);
        }

        // If the manager no longer knows this client, the caller gets null, and the cached entry
        // stays until a disconnect event removes it.
        return Task.FromResult<PluginLoaderInfo?>(null);
    }

    private async IAsyncEnumerable<PluginLoaderInfo> EnumerateConnectedPluginLoaderInfos()
    {
        foreach (var (id, _) in _clientManager.ConnectedClients)
        {
            if (await GetConnectedPluginLoaderInfo(id) is { } info)
            {
                yield return info;
            }
        }
    }

    public void Dispose()
    {
        _clientManager.OnClientConnected -= UpdateClientInfo;
        _clientManager.OnClientDisconnected -= ForgetPluginLoader;
    }
}
