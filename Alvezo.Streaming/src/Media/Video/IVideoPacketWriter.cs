using System.Buffers;
using System.Buffers.Binary;

namespace Alvezo.Streaming.Media.Video;

/// <summary>
/// Defines a contract for writing video packets asynchronously.
/// </summary>
public interface IVideoPacketWriter
{
    /// <summary>
    /// Asynchronously writes a video packet.
    /// </summary>
    /// <param name="packet">The video packet to write.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask WriteAsync(VideoPacket packet, CancellationToken cancel);
}
