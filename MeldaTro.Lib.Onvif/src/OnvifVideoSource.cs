namespace MeldaTro.Lib.Onvif
{
    /// <summary>
    /// Holds one video source token, deduplicated by the media helpers.
    /// </summary>
    public record OnvifVideoSource(string? Token);
}
