/*
 * Holds one shared string constant, "v1", as a compile-time value.
 */
namespace Alvezo.Metadata.Constants;

public class MetadataConstants
{
    public const string GlobalMediaChannelIdVersion = "v1";
}
