/*
 * Read-only stream encoding settings: codec, GOP size, bitrate mode and value, and protocol
 * format.
 */
using MeldaTro.Api.Enums;

namespace MeldaTro.Api.Interfaces;

public interface IStreamSettings
{
    PluginVideoCodec VideoCodec { get; }
    int GopSize { get; }
    bool ConstantBitRate { get; }
    int BitRate { get; }
    PluginProtocolFormat ProtocolFormat { get; }
}
