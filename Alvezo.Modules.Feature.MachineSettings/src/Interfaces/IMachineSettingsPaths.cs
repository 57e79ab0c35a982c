namespace Alvezo.Modules.Feature.MachineSettings.Interfaces;

/// <summary>
/// Interface for machine settings path resolution.
/// </summary>
public interface IMachineSettingsPaths
{
    /// <summary>
    /// Application name used for folder structures.
    /// </summary>
    string ApplicationName { get; }

    /// <summary>
    /// Path to the application data folder in ProgramData.
    /// </summary>
    string ProgramDataApplicationPath { get; }

    /// <summary>
    /// Full path to the machine-specific settings file (writable).
    /// </summary>
    string MachineSettingsFilePath { get; }

    /// <summary>
    /// Full path to the template file (in ProgramData).
    /// </summary>
    string TemplateFilePath { get; }

    /// <summary>
    /// Installation base path for original appsettings.json file.
    /// </summary>
    string InstallationBasePath { get; }

    /// <summary>
    /// Path to the original appsettings.json in the installation directory (read-only).
    /// </summary>
    string OriginalAppSettingsPath { get; }

    /// <summary>
    /// Whether machine settings file exists.
    /// </summary>
    bool MachineSettingsExists { get; }

    /// <summary>
    /// Whether template file exists.
    /// </summary>
    bool TemplateExists { get; }

    /// <summary>
    /// Whether original appsettings file exists.
    /// </summary>
    bool OriginalAppSettingsExists { get; }
}
