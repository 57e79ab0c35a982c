/*
 * Holds plugin mapper settings in a concurrent dictionary keyed by RemotePluginId, so concurrent
 * callers can add, replace, remove and look up mappings.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using GrpcSelroLixMapper.Helper;

namespace MeldaTro.Gateway.SelroLix.Mapping;

public class SelroLixInternalMapping : IGCoreInternalMapping
{
    private ConcurrentDictionary<Guid, PluginMapperSettings> _plugins = new();

    public void RemovePluginMapping(PluginMapperSettings mapping)
    {
        _plugins.TryRemove(mapping.RemotePluginId, out _);
    }

    public void UpdatePluginMapping(PluginMapperSettings map)
    {
        // An existing entry for the same id is replaced wholesale by the new settings.
        _plugins.AddOrUpdate(map.RemotePluginId, map, (_, _) => map);
    }

    public bool TryGetPluginMapping(Guid pluginId, [NotNullWhen(true)] out PluginMapperSettings? map)
    {
        return _plugins.TryGetValue(pluginId, out map);
    }
}
