namespace Alvezo.Modules.Feature.MachineSettings.Interfaces;

/// <summary>
/// Interface for machine settings service.
/// </summary>
public interface IMachineSettingsService
{
    /// <summary>
    /// The paths used by this service.
    /// </summary>
    IMachineSettingsPaths Paths { get; }

    /// <summary>
    /// Ensures the machine settings file and directory exist.
    /// </summary>
    void EnsureInitialized();

    /// <summary>
    /// Synchronizes the template file sourced from installation directory.
    /// </summary>
    /// <returns>True if template was updated, false if already up to date.</returns>
    bool SyncTemplate();

    /// <summary>
    /// Gets a debug view of the current configuration.
    /// </summary>
    string GetConfigurationDebugView();

    /// <summary>
    /// Gets all configuration values that differ from base (only machine overrides).
    /// </summary>
    IDictionary<string, string> GetChangedValues();

    /// <summary>
    /// Saves a set of key-value pairs to the machine-specific configuration.
    /// </summary>
    void SaveMachineSettings(IDictionary<string, string> values);
}
