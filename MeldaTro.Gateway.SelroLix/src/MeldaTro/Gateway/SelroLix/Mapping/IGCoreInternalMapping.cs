/*
 * Lookup, update and removal of plugin mapper settings by plugin id.
 */
using System.Diagnostics.CodeAnalysis;
using GrpcSelroLixMapper.Helper;

namespace MeldaTro.Gateway.SelroLix.Mapping;

public interface IGCoreInternalMapping
{
    public void RemovePluginMapping(PluginMapperSettings mapping);
    /// <summary>
    /// NotNullWhen(true) lets callers use map without a null check after a true return.
    /// </summary>
    public bool TryGetPluginMapping(Guid pluginId, [NotNullWhen(true)] out PluginMapperSettings map);
    public void UpdatePluginMapping(PluginMapperSettings map);
}
