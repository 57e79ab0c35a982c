namespace Alvezo.Modules.Feature.MachineSettings.Configuration;

/// <summary>
/// Source of a configuration value.
/// </summary>
public enum ConfigurationSource
{
    /// <summary>
    /// From base appsettings.json.
    /// </summary>
    Base,

    /// <summary>
    /// From machine config with same value as base (no actual override).
    /// </summary>
    MachineUnchanged,

    /// <summary>
    /// From machine config with different value than base.
    /// </summary>
    MachineOverride,

    /// <summary>
    /// From machine config, key doesn't exist in base.
    /// </summary>
    MachineNew,

    /// <summary>
    /// Source cannot be determined.
    /// </summary>
    MachineUnknown
}
