using System.Collections.Concurrent;

namespace MeldaTro.Gateway.Service;

/// <summary>
/// Keyed by module id; at most one channel mapping per module.
/// </summary>
internal class ModuleToMediaChannelMap : IModuleToMediaChannelMap
{
  private readonly ConcurrentDictionary<Guid, MediaChannelMapping> _moduleToMediaChannel = new();

  public bool IsEmpty => _moduleToMediaChannel.IsEmpty;

  public bool TryGet(Guid moduleId, out MediaChannelMapping mapping)
  {
    return _moduleToMediaChannel.TryGetValue(moduleId, out mapping);
  }

  public void Add(Guid moduleId, Guid mediaChannelId, int globalId, int localId)
  {
    // Indexer assignment, so re-adding a module replaces its earlier mapping instead of failing.
    _moduleToMediaChannel[moduleId] = new MediaChannelMapping(mediaChannelId, globalId, localId);
  }

  public void Clear()
  {
    _moduleToMediaChannel.Clear();
  }
}
