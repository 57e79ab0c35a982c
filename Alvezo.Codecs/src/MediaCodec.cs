/*
 * Codec enumerations; H26xCodec selects the H.264 or H.265 branches of the MP4 writer.
 */
namespace Alvezo.Codecs
{
    public enum H26xCodec
    {
        Unknown = -1,
        H264,
        H265,
        AV1
    }

    public enum CodecType
    {
        Unknown = -1,
        H264,
        H265,
        JPEG,
        MP4
    }
}
