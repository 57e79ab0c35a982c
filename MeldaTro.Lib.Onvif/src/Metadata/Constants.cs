/*
 * Defines one public string constant shared across the metadata library.
 */
namespace MeldaTro.Lib.Onvif.Metadata;

public static class Constants
{
    public const string AlvezoConverterEngineNamespace = "alvezo-converter-engine";
}
