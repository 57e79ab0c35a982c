namespace Alvezo.Streaming;

/// <summary>
/// Interface for handling packets.
/// </summary>
public interface IPacketHandler
{
    /// <summary>
    /// Asynchronously handles an incoming packet.
    /// </summary>
    /// <param name="packet">The packet data.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel);
}

/// <summary>
/// A packet made of several pieces that the transport can flatten into one contiguous buffer.
/// </summary>
public interface ISegmentedPacket
{
    /// <summary>
    /// Callers size the destination with this value before calling CopyTo, so it must equal the
    /// bytes CopyTo writes.
    /// </summary>
    int CalculateTotalPacketLength();
    void CopyTo(Span<byte> buffer);
}

/// <summary>
/// A channel handler that receives packets and is also told when its channel closes.
/// </summary>
public interface IPacketChannelHandler : IPacketHandler
{
    /// <summary>
    /// Called once the channel is closed, after which no further packets arrive for it.
    /// </summary>
    ValueTask OnCloseAsync(CancellationToken cancel);
}

/// <summary>
/// Interface for client packet transport.
/// </summary>
public interface IClientPacketTransport
{
    /// <summary>
    /// Gets the cancellation token that is canceled when the underlying connection is closed.
    /// </summary>
    CancellationToken ConnectionClosed { get; }
    
    /// <summary>
    /// Attaches a channel with the specified ID and handler.
    /// </summary>
    /// <param name="id">The channel ID.</param>
    /// <param name="handler">The packet handler.</param>
    /// <returns>A packet channel writer.</returns>
    IPacketChannelWriter AttachChannel(uint id, IPacketChannelHandler handler);
}

/// <summary>
/// Interface for server packet transport.
/// </summary>
public interface IServerPacketTransport
{
    /// <summary>
    /// Gets the cancellation token that is canceled when the underlying connection is closed.
    /// </summary>
    CancellationToken ConnectionClosed { get; }
    
    /// <summary>
    /// Creates a new channel with the specified handler.
    /// </summary>
    /// <param name="handler">The packet handler.</param>
    /// <returns>A packet channel writer.</returns>
    IPacketChannelWriter CreateChannel(IPacketChannelHandler handler);
}
