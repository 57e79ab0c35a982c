/*
 * Tracks which client a plugin is mapped to: map, list per client, look up by plugin, remove
 * singly or per client, with events announcing new mappings and removals.
 */
namespace MeldaTro.Gateway.Service;

public delegate void PluginMappingHandler(Guid pluginId, Guid clientId);

public interface IPluginToClientMap
{
    event PluginMappingHandler PluginMappedToClient;
    event PluginMappingHandler PluginRemoved;

    IEnumerable<Guid> PluginIds { get; }
    IEnumerable<Guid> GetPluginIdsForClient(Guid loaderId);
    void MapPluginIdToClient(Guid pluginId, Guid clientId);

    bool TryFindClientId(Guid pluginId, out Guid clientId);
    bool TryRemoveClient(Guid clientId, out Guid[] pluginIds);
    bool TryRemovePlugin(Guid pluginId, out Guid clientId);
}
