/*
 * Numbers the hash functions AppendHash can use; the number is written into the hash box.
 */
namespace Alvezo.Codecs
{
    public enum HashAlgo
    {
        Crc32       = 0,
        Crc64       = 1,
        MD5         = 2,
        SHA256      = 3,
        SHA512      = 4,
        XxHash32    = 5,
        XxHash64    = 6,
        XxHash128   = 7,
        XxHash3     = 8
    }
}
