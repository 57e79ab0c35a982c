namespace Alvezo.Shared.Modules.ValueObjects;

/// <summary>
/// The module version information object. Commonly used within the project configuration.
/// </summary>
public record VersionInfo(string ProductName, string ProductVersion, string FileVersion, string Description)
{
    private static VersionInfo? _default;
    /// <summary>
    /// Created on first access, with all four fields set to empty strings.
    /// </summary>
    public static VersionInfo Default => _default ??= new(string.Empty, string.Empty, string.Empty, string.Empty);
};
