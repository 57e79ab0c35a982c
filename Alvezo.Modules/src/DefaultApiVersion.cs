/*
 * Default API major/minor version, given as numbers or parsed from "major.minor" text; Invalid
 * marks it as -1.-1.
 */
namespace Alvezo.Modules
{
    public record DefaultApiVersion
    {
        public static readonly DefaultApiVersion Invalid = new DefaultApiVersion(-1, -1);

        public DefaultApiVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Only the first two dot-separated parts count, so "1.2.5" yields 1.2; text without a dot
        /// throws ArgumentException.
        /// </summary>
        public DefaultApiVersion(string apiVersion)
        {
            (int item1, int item2) = VersionHelper.StringToMajorMinor(apiVersion);
            Major = item1;
            Minor = item2;
        }

        public int Major { get; init; }
        public int Minor { get; init; }
    }
}
