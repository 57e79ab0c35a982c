/*
 * Outcome of one multiplexer read and the channel it concerned.
 */
namespace Alvezo.Streaming
{
  
  public struct PacketMuxReadResult
  {
    public PacketMuxResultType ResultType { get; set; }
    public uint Channel { get; set; }
  }
}
