namespace Alvezo.Modules.Feature.MachineSettings.Options;

/// <summary>
/// Configuration options for the MachineSettings feature.
/// </summary>
public class MachineSettingsOptions
{
    /// <summary>
    /// Section key for configuration binding.
    /// </summary>
    public const string SectionKey = "MachineSettings";

    /// <summary>
    /// Gets or sets the application name used for path construction.
    /// If not set, it will be derived from the executable name.
    /// </summary>
    public string? ApplicationName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether template sync should be performed automatically on startup.
    /// Default is true.
    /// </summary>
    public bool AutoSyncTemplate { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the machine settings should be initialized from template if missing.
    /// Default is true.
    /// </summary>
    public bool AutoInitialize { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether to show configuration editor on feature startup.
    /// Default is false.
    /// </summary>
    public bool ShowConfigOnStartup { get; set; } = false;

    /// <summary>
    /// Gets or sets a value indicating whether to show only changed values in the editor.
    /// Default is false (show all values).
    /// </summary>
    public bool ShowOnlyChangedValues { get; set; } = false;
}
