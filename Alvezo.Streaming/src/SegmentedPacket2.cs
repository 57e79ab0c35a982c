/*
 * A packet made of two spans that are measured and copied back to back into one buffer, so callers
 * do not have to join them first.
 */
namespace Alvezo.Streaming;

public ref struct SegmentedPacket2
{
  public SegmentedPacket2()
  {
    Segment0 = null;
    Segment1 = null;
  }
  public ReadOnlySpan<byte> Segment0;
  public ReadOnlySpan<byte> Segment1;

  public int CalculateTotalPacketLength()
  {
    return Segment0.Length + Segment1.Length;
  }

  public void CopyTo(Span<byte> buffer)
  { 
    Segment0.CopyTo(buffer);
    Segment1.CopyTo(buffer.Slice(Segment0.Length));
  }
}
