/*
 * Latest API major/minor pair; Invalid sets both parts to -1.
 */
namespace Alvezo.Modules
{
    public record struct LatestApi(int Major, int Minor)
    {
        public static readonly LatestApi Invalid = new(-1, -1);
    }
}
