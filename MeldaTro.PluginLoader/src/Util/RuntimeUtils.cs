/*
 * Expands a runtime identifier into itself plus its parts split at the last hyphen, e.g.
 * "linux-musl-x64" yields "linux-musl-x64", "linux-musl", "x64".
 */
namespace MeldaTro.PluginLoader.Util;

public static class RuntimeUtils
{
    public static IEnumerable<string> GetCompatibleRuntimeIdentifiers(string runtimeIdentifier)
    {
        yield return runtimeIdentifier;

        var archStart = runtimeIdentifier.LastIndexOf('-');
        // With no hyphen, or one at the start or end, only the input itself is returned.
        if (archStart > 0 && archStart < runtimeIdentifier.Length - 1)
        {
            yield return runtimeIdentifier.Substring(0, archStart);
            yield return runtimeIdentifier.Substring(archStart + 1);
        }
    }
}
