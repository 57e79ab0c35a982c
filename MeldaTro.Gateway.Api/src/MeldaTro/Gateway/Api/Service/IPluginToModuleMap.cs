/*
 * Indexes modules by owning plugin and module type, with reverse lookup from module to plugin and
 * removal of either.
 */
using MeldaTro.Gateway.Protobuf;
using Guid = System.Guid;

namespace MeldaTro.Gateway.Api.Service;

public delegate void PluginRemovedDel(Guid pluginId, Guid[] moduleIds);

public interface IPluginToModuleMap
{
    /// <summary>
    /// Raised with the removed plugin's id and its former module ids.
    /// </summary>
    event PluginRemovedDel OnPluginRemoved;

    void MapModuleToPlugin(Guid moduleId, PluginModuleType type, Guid pluginId);
    IEnumerable<Guid> GetModuleIdsForPlugin(Guid pluginId);
    IEnumerable<Guid> GetModuleIdsForPluginAndType(Guid pluginId, PluginModuleType type);

    bool TryFindPluginId(Guid moduleId, out Guid pluginId);
    bool TryRemovePlugin(Guid pluginId, out Guid[] moduleIds);
    bool TryRemoveModule(Guid moduleId, out Guid pluginId);
}
