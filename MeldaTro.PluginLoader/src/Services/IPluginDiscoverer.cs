using System.Collections.Generic;

namespace MeldaTro.PluginLoader.Services;

/// <summary>
/// Discovers plugin manifests and returns loader instances for each declared type.
/// </summary>
public interface IPluginDiscoverer
{
    /// <summary>
    /// Enumerates all plugin directories and yields one loader per declared plugin type.
    /// </summary>
    IEnumerable<ManifestPluginLoader> DiscoverPlugins();
}
