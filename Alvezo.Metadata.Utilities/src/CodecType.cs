/*
 * Lists video codec kinds; zero, the enum default, means Unknown.
 */
namespace Alvezo.Metadata.Utilities
{
    public enum CodecType
    {
        Unknown = 0,
        Raw = 1,
        H264 = 2,
        H265 = 3,
        Jpeg = 4,
        Mp4 = 5,
    }
}
