using MeldaTro.Gateway.Service;

namespace MeldaTro.Gateway.Service;

/// <summary>
/// Module to media channel lookup used when enriching plugin metadata.
/// </summary>
public interface IModuleToMediaChannelMap
{
  bool TryGet(Guid moduleId, out MediaChannelMapping mapping);
  /// <summary>
  /// Replaces any existing mapping for the same module.
  /// </summary>
  void Add(Guid moduleId, Guid mediaChannelId, int globalId, int localId);
  void Clear();
  bool IsEmpty { get; }
  /// <summary>
  /// The module mapped to a media channel's global id.
  /// </summary>
  bool TryGetModuleId(uint globalId, out Guid moduleId);
  /// <summary>
  /// Raised after a mapping is added or the map is cleared.
  /// </summary>
  event Action? OnMappingChanged;
}
