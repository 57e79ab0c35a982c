/*
 * Lists colour spaces; zero, the enum default, is YCbCr.
 */
namespace Alvezo.Metadata.Utilities
{
    public enum TColorSpace
    {
        YCbCr = 0,
        RGB = 1,
        Other = 2,
    }
}
