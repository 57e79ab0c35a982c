/*
 * Chooses the cache configuration for a public-file path from the manifest's pattern map.
 */
using MeldaTro.PluginLoader.Models;
using Microsoft.Extensions.FileSystemGlobbing;

namespace MeldaTro.PluginLoader.Util;

public static class PluginManifestUtil
{
    public static CacheConfiguration GetCacheConfiguration(this PluginManifest manifest, string path)
    {
        foreach (var (pattern, cache) in manifest.PublicFiles.Cache.ToArray())
        {
            var matcher = new Microsoft.Extensions.FileSystemGlobbing.Matcher();
            matcher.AddInclude(pattern);
            var match = matcher.Match(path);
            if (match.HasMatches)
            {
                return cache;
            }
        }

        return new CacheConfiguration(CacheConfiguration.CacheStrategy.None, new Dictionary<string,string>());
    }
}
