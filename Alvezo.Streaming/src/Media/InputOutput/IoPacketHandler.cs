/*
 * Decodes each raw channel packet into an InputOutputPacket and passes it to the subclass's
 * HandleEventAsync.
 */
using System.Buffers;
using System.Buffers.Binary;
using Alvezo.Streaming;

namespace Alvezo.Streaming.Media.InputOutput;

public abstract class IoPacketHandler : IPacketHandler
{

    protected abstract ValueTask HandleEventAsync(InputOutputPacket packet, CancellationToken cancel);

    public ValueTask HandleAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
        // ReadFrom throws ProtocolViolationException when the port name has no zero terminator, so
        // the subclass is not called.
        var @event = InputOutputPacket.ReadFrom(packet);
        return HandleEventAsync(@event, cancel);
    }
}
