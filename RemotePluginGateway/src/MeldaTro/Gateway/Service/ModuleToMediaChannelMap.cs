/*
 * A concurrent map from module id to its media channel mapping, raising OnMappingChanged after
 * every add and every clear.
 */
using System.Collections.Concurrent;

namespace MeldaTro.Gateway.Service;

internal class ModuleToMediaChannelMap : IModuleToMediaChannelMap
{
  private readonly ConcurrentDictionary<Guid, MediaChannelMapping> _moduleToMediaChannel = new();

  public bool IsEmpty => _moduleToMediaChannel.IsEmpty;

  public event Action? OnMappingChanged;

  public bool TryGetModuleId(uint globalId, out Guid moduleId)
  {
    // This is a linear scan over all entries. No match yields the default key Guid.Empty and so
    // returns false, and with several matches the one returned depends on enumeration order.
    moduleId = _moduleToMediaChannel.FirstOrDefault(e => e.Value.GlobalId == globalId).Key;
    return moduleId != Guid.Empty;
  }

  public bool TryGet(Guid moduleId, out MediaChannelMapping mapping)
  {
    return _moduleToMediaChannel.TryGetValue(moduleId, out mapping);
  }

  public void Add(Guid moduleId, Guid mediaChannelId, int globalId, int localId)
  {
    // Indexer assignment, so adding an existing module id replaces its mapping.
    _moduleToMediaChannel[moduleId] = new MediaChannelMapping(mediaChannelId, globalId, localId);
    OnMappingChanged?.Invoke();
  }

  public void Clear()
  {
    _moduleToMediaChannel.Clear();
    OnMappingChanged?.Invoke();
  }
}
