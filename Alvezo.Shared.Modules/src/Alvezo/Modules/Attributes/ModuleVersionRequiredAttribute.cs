namespace Alvezo.Modules.Attributes;

/// <summary>
/// Specifies the minimum module requirements for an extension module. This attribute is used to indicate
/// the semantic version of an extension module required by the application. The version is defined
/// by the combination of its major, minor, and patch parameters following semantic versioning principles.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
public class ModuleVersionRequiredAttribute : Attribute
{
    private readonly int _major;
    private readonly int _minor;
    private readonly int _patch;
    /// <summary>
    /// Each part is stored exactly as given. No range check is made, so negative values are
    /// accepted.
    /// </summary>
    public ModuleVersionRequiredAttribute(int major, int minor, int patch)
    {
        _patch = patch;
        _minor = minor;
        _major = major;
    }
}
