/*
 * Contract for writing packets to one channel, with a token that is signalled on close; used as a
 * packet handler, it forwards each received packet to WriteAsync.
 */
namespace Alvezo.Streaming;

public interface IPacketChannelWriter :IDisposable, IPacketHandler
{
  CancellationToken ChannelClosed { get; }
  uint Id { get; }
  uint MaxPacketSize { get;}

  ValueTask WriteAsync(ArraySegment<byte> packet, CancellationToken cancel);
  ValueTask WriteAsync(SegmentedPacket2 packet, CancellationToken cancel);
  ValueTask CloseAsync(CancellationToken cancel);

  ValueTask IPacketHandler.HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    => WriteAsync(packet, cancel);
}
