using MeldaTro.Lib.Onvif;

namespace HanwhaPlugin;

/// <summary>
/// The Hanwha plugin's own device settings (DeviceSettings.IndividualSettings), read by <see cref="HanwhaPtzModule"/>.
/// </summary>
public class HanwhaPluginIndividualSettings : OnvifIndividualSettingsBase
{
    /// <summary>
    /// Probes the camera's channels for the PTZ-capable one used by area zoom.
    /// </summary>
    public bool EnablePtzDiscovery { get; set; } = true;

    /// <summary>
    /// Channel sent with area zoom while discovery has found none.
    /// </summary>
    public int HanwhaAreaZoomChannelID { get; set; } = 0;
}
