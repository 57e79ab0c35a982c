/*
 * Server side of the stream multiplexer: creates channels with increasing ids starting at 1,
 * registers their handlers and returns writers bound to them.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;

public class ServerStreamPacketMux:StreamPacketMux, IServerPacketTransport
{
  public ServerStreamPacketMux(PacketChannelStream stream, ILogger logger) : base(stream, logger)
  {
  }
  private volatile uint _nextChannelId = 0;


  public IPacketChannelWriter CreateChannel(IPacketChannelHandler handler)
  {
    var id = Interlocked.Increment(ref _nextChannelId);
    Channels[id] = handler;
    return new MuxChannelWriter(this, id);
  }

}
