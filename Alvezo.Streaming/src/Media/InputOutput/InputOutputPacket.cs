using System.Buffers;
using System.Buffers.Binary;
using System.Net;
using System.Text;

namespace Alvezo.Streaming.Media.InputOutput;

/// <summary>
/// Represents a digital input/output packet containing port state information.
/// </summary>
public struct InputOutputPacket
{
    /// <summary>
    /// Gets or sets the port name.
    /// </summary>
    public string PortName { get; set; }
    
    /// <summary>
    /// Gets or sets the port number.
    /// </summary>
    public long PortNumber { get; set; }

    /// <summary>
    /// Gets or sets the current port state, using the InputOutputPacket.State enumeration.
    /// </summary>
    public State CurrentState { get; set; }

    /// <summary>
    /// InputOutputPacketstates
    /// </summary>
    public enum State : uint
    {
        /// <summary>
        /// Indicates analog port
        /// </summary>
        Analog = 0x80000000,
        
        /// <summary>
        /// Indicates state not known.
        /// </summary>
        Unknown = 0,
        
        /// <summary>
        /// Indicates state high.
        /// </summary>
        High = 0x00000001,
        
        /// <summary>
        /// Indicates state low.
        /// </summary>
        Low = 0x00000002,

        /// <summary>
        /// Indicates connection terminated. No more information available.
        /// </summary>
        Terminated = 0x00000003
    }

    /// <summary>
    /// The top bit marks an analog port; with it set, the lower 31 bits hold the analog value.
    /// </summary>
    public bool IsAnalog => ((uint)CurrentState & (uint)State.Analog) >= (uint)State.Analog;

    public bool GetDigitalState()
    {
        // Only High reads as true, so Unknown, Terminated and analog states all return false.
        return CurrentState == State.High;
    }

    public uint GetAnalogState()
    {
        // Masks off the analog flag, for example 0x80000005 gives 5.
        return (uint)CurrentState & ~(uint)State.Analog;
    }

    public void SetAnalogState(uint value)
    {
        // A value with its top bit set is indistinguishable from the flag and is absorbed into it.
        this.CurrentState = (State)((uint)State.Analog | value);
    }

    public void SetDigitalState(bool value)
    {
        this.CurrentState = value ? State.High : State.Low;
    }

    public void WriteTo(IBufferWriter<byte> writer)
    {
        // Null or whitespace names are sent as an empty string, which reads back as "".
        var name = string.IsNullOrWhiteSpace(PortName) ? string.Empty : PortName;
        // Reserves 4 bytes of state, 8 bytes of port number, the worst-case UTF-8 size of the name
        // and one terminator byte.
        var span = writer.GetSpan(12 + Encoding.UTF8.GetMaxByteCount(name.Length) + 1);
        BinaryPrimitives.WriteUInt32BigEndian(span, (uint)this.CurrentState);
        BinaryPrimitives.WriteInt64BigEndian(span.Slice(4), this.PortNumber);
        span = span.Slice(12);
        var count = Encoding.UTF8.GetBytes(name.AsSpan(), span);
        // The zero byte terminates the name; ReadFrom searches for it.
        span[count] = 0;
        // For the name "ab" this advances 12 + 2 + 1 = 15 bytes.
        writer.Advance(12 + count + 1);
    }

    public static InputOutputPacket ReadFrom(ReadOnlySpan<byte> buffer)
    {
        var packet = new InputOutputPacket()
        {
            CurrentState = (State)BinaryPrimitives.ReadUInt32BigEndian(buffer),
            PortNumber = BinaryPrimitives.ReadInt64BigEndian(buffer.Slice(4)),
        };

        buffer = buffer.Slice(4 + 8);

        // The name ends at the first zero byte, so a name containing a NUL character reads back
        // truncated.
        var nameTerminatorOffset = buffer.IndexOf((byte)0);
        if (nameTerminatorOffset == -1)
        {
            // A buffer without a terminator is rejected rather than read to its end.
            throw new ProtocolViolationException("invalid packet");
        }

        packet.PortName = Encoding.UTF8.GetString(buffer.Slice(0, nameTerminatorOffset));

        return packet;
    }
}
