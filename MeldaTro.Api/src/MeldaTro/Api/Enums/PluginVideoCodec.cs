namespace MeldaTro.Api.Enums;

/// <summary>
/// ImageCod describes, How a stream can be decoded
/// </summary>
public enum PluginVideoCodec
{
    /// <summary>
    /// Later members are numbered implicitly: H264 = 1 and H265 = 2.
    /// </summary>
    JPEG = 0,
    H264,
    H265
}
