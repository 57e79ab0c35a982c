namespace Alvezo.Streaming;

/// <summary>
/// Represents the result of a packet mux operation.
/// </summary>
public enum PacketMuxResultType
{
    /// <summary>
    /// Ok is the default value of this enum, so an unset result reads as success.
    /// </summary>
    Ok, UnknownChannel, StreamClosed, ChannelClosed
}

/// <summary>
/// Multiplexer interface for sending packets over multiple channels.
/// </summary>
public interface IChannelMux
{
    /// <summary>
    /// Asynchronously writes a packet to the specified channel.
    /// </summary>
    /// <param name="channel">The channel ID.</param>
    /// <param name="data">The packet data.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask WriteAsync(uint channel, ArraySegment<byte> data, CancellationToken cancel);

    /// <summary>
    /// Asynchronously writes a segmented packet to the specified channel.
    /// </summary>
    /// <param name="channel">The channel ID.</param>
    /// <param name="data">The segmented packet data.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask WriteAsync(uint channel, SegmentedPacket2 data, CancellationToken cancel);

    /// <summary>
    /// Asynchronously closes the specified channel.
    /// </summary>
    /// <param name="channel">The channel ID.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask CloseChannelAsync(uint channel, CancellationToken cancel);
}
