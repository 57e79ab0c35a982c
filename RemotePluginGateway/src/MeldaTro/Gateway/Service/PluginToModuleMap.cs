/*
 * Records which modules belong to each plugin and each module's type, using a plugin-to-module-set
 * dictionary plus module-to-plugin and module-to-type lookups. Removing a plugin clears its
 * entries from all three and raises OnPluginRemoved with the removed module ids.
 */
using ConcurrentCollections;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Protobuf;
using System.Collections.Concurrent;
using Guid = System.Guid;

namespace MeldaTro.Gateway.Service;

public class PluginToModuleMap : IPluginToModuleMap
{
  private readonly ConcurrentDictionary<Guid, ConcurrentHashSet<Guid>> _pluginToModule = new();
  private readonly ConcurrentDictionary<Guid, Guid> _moduleToPlugin = new();
  private readonly ConcurrentDictionary<Guid, PluginModuleType> _moduleToType = new();

  public event PluginRemovedDel? OnPluginRemoved;


  public void MapModuleToPlugin(Guid moduleId, PluginModuleType type, Guid pluginId)
  {
    // The hash set ignores a repeated module. TryAdd keeps the first plugin for a module, while
    // the type is overwritten on every call.
    _pluginToModule.GetOrAdd(pluginId, _ => []).Add(moduleId);
    _moduleToPlugin.TryAdd(moduleId, pluginId);
    _moduleToType[moduleId] = type;
  }

  public IEnumerable<Guid> GetModuleIdsForPlugin(Guid pluginId)
  {
    return _pluginToModule.TryGetValue(pluginId, out var ids) ? ids.ToArray() : [ ];
  }

  /// <summary>
  /// This is a lazy iterator: the filter runs against the live set each time the result is
  /// enumerated, not when the method is called.
  /// </summary>
  public IEnumerable<Guid> GetModuleIdsForPluginAndType(Guid pluginId, PluginModuleType type)
  {
    if (_pluginToModule.TryGetValue(pluginId, out var ids))
    {
      foreach (var id in ids)
      {
        if (_moduleToType.TryGetValue(id, out var moduleType) && moduleType == type)
        {
          yield return id;
        }
      }
    }
  }

  public bool TryFindPluginId(Guid moduleId, out Guid pluginId)
  {
    return _moduleToPlugin.TryGetValue(moduleId, out pluginId);
  }

  public bool TryRemovePlugin(Guid pluginId, out Guid[] moduleIds)
  {
    if (_pluginToModule.TryRemove(pluginId, out var ids))
    {
      moduleIds = ids.ToArray();

      foreach (var moduleId in moduleIds)
      {
        _moduleToPlugin.TryRemove(moduleId, out _);
        _moduleToType.TryRemove(moduleId, out _);
      }

      OnPluginRemoved?.Invoke(pluginId, moduleIds);

      return true;
    }

    moduleIds = [ ];
    return false;
  }

  public bool TryRemoveModule(Guid moduleId, out Guid pluginId)
  {
    // The module id stays in its plugin's set, so GetModuleIdsForPlugin still lists it. With its
    // type gone, GetModuleIdsForPluginAndType skips it. No event is raised.
    if (_moduleToPlugin.Remove(moduleId, out pluginId))
    {
      _moduleToType.TryRemove(moduleId, out _);
      return true;
    }

    return false;
  }
}
