/*
 * Writer for one channel of a stream multiplexer: each write and the close are forwarded to the
 * mux together with this writer's id. CloseAsync signals ChannelClosed before asking the mux to
 * close the channel, and Dispose only releases the token source.
 */
namespace Alvezo.Streaming;

public class MuxChannelWriter : IPacketChannelWriter
{
  private IChannelMux _mux;
  private uint _id;

  private readonly CancellationTokenSource _channelClosed;
  public MuxChannelWriter(IChannelMux mux, uint id)
  {
    _mux = mux;
    _id = id;
    _channelClosed = new CancellationTokenSource();
  }

  public CancellationToken ChannelClosed => _channelClosed.Token;

  public uint Id => _id;

  public uint MaxPacketSize => PacketChannelStream.MaxPacketSize;

  public ValueTask WriteAsync(ArraySegment<byte> packet, CancellationToken cancel) => _mux.WriteAsync(_id, packet, cancel);

  public ValueTask WriteAsync(SegmentedPacket2 packet, CancellationToken cancel)
    => _mux.WriteAsync(_id, packet, cancel);

  public ValueTask CloseAsync(CancellationToken cancel)
  {
    _channelClosed.Cancel();
    return _mux.CloseChannelAsync(_id, cancel);
  }

  public void Dispose()
  {
    _channelClosed.Dispose();
  }
}
