/*
 * Holds a single public string constant shared across the plugin loader.
 */
namespace MeldaTro.PluginLoader.Metadata;

public static class Constants
{
    public const string AlvezoConverterEngineNamespace = "alvezo-converter-engine";
}
