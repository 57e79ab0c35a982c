/*
 * Product name wrapper; FromFile reads VersionTools.ExecutableNameWithoutExtension anew on every
 * access.
 */
namespace Alvezo.Modules;

using static VersionTools;

public record struct ProductName(string Name)
{
    public static readonly ProductName Invalid = new(string.Empty);

    public static ProductName FromFile => new(ExecutableNameWithoutExtension());
}
