namespace MeldaTro.Lib.Onvif
{
    /// <summary>
    /// Holds one profile's token and the source, configuration, encoder and PTZ tokens it uses.
    /// </summary>
    public record OnvifVideoProfile(string? Token, string? SourceToken, string? SourceConfigToken, string? EncoderToken, string? PtzNodeToken);
}
