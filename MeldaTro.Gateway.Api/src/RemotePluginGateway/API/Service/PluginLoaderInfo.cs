/*
 * Mutable description of a connected plugin loader. Id, name and client version come from the
 * primary constructor, while Host stays null and Port stays 0 until set. PluginTypes starts as an
 * empty dictionary keyed by string.
 */
using Models.PluginLoader;

namespace RemotePluginGateway.API.Service;

public class PluginLoaderInfo(Guid id, string name, Models.Version clientVersion)
{
    public Guid Id { get; set; } = id;
    public string Name { get; set; } = name;
    public string? Host { get; set; }
    public int Port { get; set; }
    public Models.Version ClientVersion { get; set; } = clientVersion;
    public Dictionary<string, RemotePluginInfo> PluginTypes { get; set; } = [];
}
