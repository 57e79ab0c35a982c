/*
 * Product major/minor version, from numbers or parsed "major.minor" text; Invalid is -1.-1.
 */
namespace Alvezo.Modules;


public record struct ProductVersion
{
    public static readonly ProductVersion Invalid = new ProductVersion(-1, -1);

    public ProductVersion(int major, int minor)
    {
        Major = major;
        Minor = minor;
    }

    public ProductVersion(string productVersion)
    {
        (int item1, int item2) = VersionHelper.StringToMajorMinor(productVersion);

        Major = item1;
        Minor = item2;
    }

    public int Major { get; init; }
    public int Minor { get; init; }
    /// <summary>
    /// Parses the text from VersionTools.FromFile again on each read, so malformed text throws
    /// ArgumentException at that point.
    /// </summary>
    public static ProductVersion FromFile => new(VersionTools.FromFile());
}
