/*
 * Module API major/minor pair; Invalid sets both parts to -1.
 */
namespace Alvezo.Modules;


public record struct ModuleApiVersion(int Major, int Minor)
{
    public static readonly ModuleApiVersion Invalid = new(-1, -1);
}
