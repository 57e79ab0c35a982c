/*
 * Oldest supported API version; Invalid is -1.-1 and Default is 1.0.
 */
namespace Alvezo.Modules
{
    public record struct OldestSupportedApi(int Major, int Minor)
    {
        public static readonly OldestSupportedApi Invalid = new(-1, -1);
        public static readonly OldestSupportedApi Default = new(1, 0);
    }
}
