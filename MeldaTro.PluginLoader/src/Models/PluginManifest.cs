/*
 * Plain data shapes for a plugin manifest: the assembly to load plus public-file settings, where
 * each cache entry maps a glob pattern to a strategy and free-form string properties.
 */
namespace MeldaTro.PluginLoader.Models;

public class PluginManifest(string assembly, PublicFilesConfiguration publicFiles)
{
    public string Assembly { get; set; } = assembly;
    public PublicFilesConfiguration PublicFiles { get; set; } = publicFiles;
}

public class PublicFilesConfiguration(string root, Dictionary<string, CacheConfiguration> cache)
{
    public string Root { get; set; } = root;
    public Dictionary<string, CacheConfiguration> Cache { get; set; } = cache;
}

public class CacheConfiguration(CacheConfiguration.CacheStrategy strategy, Dictionary<string,string> properties)
{
    public enum CacheStrategy
    {
        /// <summary>
        /// None is the only strategy, and RemotePluginLoader.GetPublicFile maps every value to None
        /// anyway.
        /// </summary>
        None
    }

    public CacheStrategy Strategy { get; set; } = strategy;
    public Dictionary<string, string> Properties {get;set;} = properties;
}
