/*
 * Tracks which client each plugin belongs to with two concurrent dictionaries, one from client to
 * its plugin ids and one from plugin to client. Events are raised when a plugin is mapped or
 * removed.
 */
using MeldaTro.Gateway.Api.Service;
using System.Collections.Concurrent;

namespace MeldaTro.Gateway.Service;

public class PluginToClientMap : IPluginToClientMap
{
  private readonly ConcurrentDictionary<Guid, ConcurrentBag<Guid>> _clientPluginIds = new();
  private readonly ConcurrentDictionary<Guid, Guid> _pluginToClient = new();

  public IEnumerable<Guid> PluginIds => _pluginToClient.Keys;

  public event PluginMappingHandler? PluginMappedToClient;
  public event PluginMappingHandler? PluginRemoved;

  public IEnumerable<Guid> GetPluginIdsForClient(Guid loaderId)
  {
    return _clientPluginIds.TryGetValue(loaderId, out var pluginIds) ? pluginIds.ToArray() : [ ];
  }

  public void MapPluginIdToClient(Guid pluginId, Guid clientId)
  {
    // The bag keeps duplicates. TryAdd keeps the first client if the plugin is already mapped, yet
    // the event still fires with the new client.
    _clientPluginIds.GetOrAdd(clientId, _ => []).Add(pluginId);
    _pluginToClient.TryAdd(pluginId, clientId);

    PluginMappedToClient?.Invoke(pluginId, clientId);
  }

  public bool TryFindClientId(Guid pluginId, out Guid clientId)
  {
    return _pluginToClient.TryGetValue(pluginId, out clientId);
  }

  public bool TryRemoveClient(Guid clientId, out Guid[] pluginIds)
  {
    // Removing a client drops its bag, then clears each plugin's reverse entry and raises
    // PluginRemoved only for entries actually removed.
    if (_clientPluginIds.TryRemove(clientId, out var ids))
    {
      pluginIds = ids.ToArray();

      foreach (var pluginId in pluginIds)
      {
        if (_pluginToClient.Remove(pluginId, out _))
        {
          PluginRemoved?.Invoke(pluginId, clientId);
        }
      }

      return true;
    }

    pluginIds = [ ];
    return false;
  }

  public bool TryRemovePlugin(Guid pluginId, out Guid clientId)
  {
    // Only the reverse entry is dropped; the plugin id stays in its client's bag
    // (GetPluginIdsForClient) until the client itself is removed.
    if (_pluginToClient.Remove(pluginId, out clientId))
    {
      PluginRemoved?.Invoke(pluginId, clientId);
      return true;
    }

    return false;
  }
}
