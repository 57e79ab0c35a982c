/*
 * Client side of the stream multiplexer: registers a handler under a caller-chosen channel id,
 * refusing duplicates, and returns a writer bound to that id.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;

public class ClientStreamPacketMux:StreamPacketMux, IClientPacketTransport
{
  public ClientStreamPacketMux(PacketChannelStream stream, ILogger logger) : base(stream, logger)
  {
  }

  public IPacketChannelWriter AttachChannel(uint id, IPacketChannelHandler handler)
  {
    if(!Channels.TryAdd(id, handler)) throw new InvalidOperationException("channel already attached");
    return new MuxChannelWriter(this, id);

  }

}
