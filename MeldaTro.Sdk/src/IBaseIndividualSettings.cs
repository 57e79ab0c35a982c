namespace MeldaTro.Sdk;

/// <summary>
/// Marks a plugin's own device-level settings section (DeviceSettings.IndividualSettings).
/// </summary>
public interface IBaseIndividualPluginSettings
{
}

/// <summary>
/// Marks a plugin's own per-channel settings section (ChannelSettings[n].IndividualSettings).
/// </summary>
public interface IBaseIndividualChannelSettings
{
}
