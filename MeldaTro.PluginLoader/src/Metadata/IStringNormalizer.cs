/*
 * Defines a mapping from one raw string to its normalized string form.
 */
namespace MeldaTro.PluginLoader.Metadata;

public interface IStringNormalizer
{
    string Normalize(string raw);
}
