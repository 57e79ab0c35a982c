/*
 * Carries the service capability flags that the media helpers read; currently snapshot URI support
 * only.
 */
namespace MeldaTro.Lib.Onvif
{
    public record OnvifCapabilities(bool SnapshotUri);
}
