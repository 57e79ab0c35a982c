using System.Buffers;
using System.Buffers.Binary;
using Alvezo.Streaming;

namespace Alvezo.Streaming.Media.InputOutput;

/// <summary>
/// Interface for writing input/output packets.
/// </summary>
public interface IIoPacketWriter
{
    /// <summary>
    /// Asynchronously writes an input/output packet.
    /// </summary>
    /// <param name="packet">The packet to write.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    ValueTask WriteAsync(InputOutputPacket packet, CancellationToken cancel);
}

/// <summary>
/// Writes input/output packets to a channel.
/// </summary>
public class IoPacketWriter : IIoPacketWriter
{
    private readonly IPacketChannelWriter _channelWriter;
    /// <summary>
    /// Reused for every packet, so WriteAsync must not be called concurrently on one instance.
    /// </summary>
    private readonly ArrayBufferWriter<byte> _buffer = new();

    /// <summary>
    /// Initializes a new instance of the IoPacketWriter class.
    /// </summary>
    /// <param name="channelWriter">The channel writer.</param>
    public IoPacketWriter(IPacketChannelWriter channelWriter)
    {
        this._channelWriter = channelWriter;
    }

    /// <summary>
    /// Asynchronously writes an input/output packet.
    /// </summary>
    /// <param name="packet">The packet to write.</param>
    /// <param name="cancel">Cancellation token.</param>
    /// <returns>A value task.</returns>
    public ValueTask WriteAsync(InputOutputPacket packet, CancellationToken cancel)
    {
        _buffer.Clear();
        packet.WriteTo(_buffer);
        // Copies the bytes into a new array so the packet stays intact after the shared buffer is
        // cleared by the next write.
        return _channelWriter.WriteAsync(new ArraySegment<byte>(_buffer.WrittenMemory.ToArray()), cancel);
    }
}
