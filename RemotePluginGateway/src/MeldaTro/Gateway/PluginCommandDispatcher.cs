using PluginLoader;

using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway.Service;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace MeldaTro.Gateway;

public sealed class PluginCommandDispatcher
{
    private readonly IPluginToClientMap _pluginToClientMap;
    private readonly IPluginLoaderClientManager _clientManager;
    private readonly ConcurrentDictionary<Guid, TaskCompletionSource<IPluginLoaderClient>> _pluginBlockers = new();
    public PluginCommandDispatcher(IPluginToClientMap pluginToClientMap, IPluginLoaderClientManager clientManager)
    {
        _pluginToClientMap = pluginToClientMap;
        _clientManager = clientManager;
        _clientManager.OnBeforeClientConnected += OnBeforeClientConnected;
        _clientManager.OnBeforeClientDisconnected += OnBeforeClientDisconnected;
        pluginToClientMap.PluginMappedToClient += OnPluginMappedToClient;
        pluginToClientMap.PluginRemoved += OnPluginRemovedFromClient;
    }

    private void OnBeforeClientDisconnected(IPluginLoaderClient client)
    {
        _pluginToClientMap.TryRemoveClient(client.Id, out var _);
        // all waiting calls get canceled since client disconnected
        _pluginBlockers.Values.ToList().ForEach(e => e.TrySetCanceled());
    }
    private void OnBeforeClientConnected(IPluginLoaderClient client, bool isreconnect)
    {
        var blockers = _pluginBlockers.Values.ToList();
        // Entries are cleared so later dispatches wait on fresh sources instead of the cancelled
        // ones.
        _pluginBlockers.Clear();
        blockers.ForEach(blocker => blocker.TrySetCanceled());
    }

    private void OnPluginRemovedFromClient(Guid pluginId, Guid clientId)
    {
        if (_pluginBlockers.TryGetValue(pluginId, out var blocker))
        {
            // The entry is left in place, so this plugin's later dispatches see the cancellation.
            blocker.TrySetCanceled();
        }
    }

    private void OnPluginMappedToClient(Guid pluginId, Guid clientId)
    {
        if (!_clientManager.TryGetPluginLoaderClient(clientId, out var pluginLoaderClient))
        {
            return;
        }

        // SetResult throws if this plugin's entry already completed or was cancelled, e.g. on a
        // second mapping.
        _pluginBlockers.GetOrAdd(pluginId, _ => new TaskCompletionSource<IPluginLoaderClient>()).SetResult(pluginLoaderClient);
    }


    public async Task<PluginCommandReturnValue> DispatchAsync(Guid pluginId, PluginCommandWrapper command, System.Threading.CancellationToken cancel)
    {
        // One completion source per plugin is shared by every caller and by the mapping event,
        // whichever arrives first creates it. The wait ends when the plugin is mapped, the entry is
        // cancelled or the caller's token fires.
        var pluginLoaderClient = await _pluginBlockers.GetOrAdd(pluginId, _ => new TaskCompletionSource<IPluginLoaderClient>()).Task.WaitAsync(cancel);

        return await pluginLoaderClient.SendCommandAsync(command, cancel);
    }
}
