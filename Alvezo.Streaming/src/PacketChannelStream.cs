/*
 * Frames each packet as an 8-byte header followed by the payload. The header holds a big-endian
 * uint total length, which includes the header itself, and then a big-endian uint channel id.
 * Reading is pull-based: each ReadOneAsync first moves past the previous payload, then fills the
 * header and payload and exposes them through Channel and Payload until the next call. A one-slot
 * semaphore serializes writes, so the header and payload of concurrent writers never interleave.
 */
using System.IO;

namespace Alvezo.Streaming;

/// <summary>
/// this class abstracts the framing of packets with headers and uses a buffer that is simultaneously written to
/// and parsed so the segmented packets become part of a contiguous range of memory
/// </summary>
public class PacketChannelStream:IDisposable, IAsyncDisposable
{
  public uint Channel { get; set; }
  public ArraySegment<byte> Payload { get; set; }
  public ArraySegment<byte> Packet => _bufferStream.Buffer;

  private SemaphoreSlim _streamLock;

  private Util.DynamicBufferedStreamReader _bufferStream;

  public PacketChannelStream(Stream stream, int maxBufferSize = 1024 * 1024 * 512, bool leaveOpen = false)
  {
    _stream = stream;
    _leaveOpen = leaveOpen;
    _streamLock = new SemaphoreSlim(1, 1);
    _bufferStream = new Util.DynamicBufferedStreamReader(_stream, 1024, maxBufferSize);
  }

  public const uint HeaderSize = 8;
  /// <summary>
  /// Keeps header plus payload within int.MaxValue, the largest length the header parser accepts.
  /// </summary>
  public const uint MaxPacketSize = int.MaxValue - HeaderSize;


  public ValueTask<bool> ReadOneAsync(CancellationToken cancel)
  {
    // Moves past the previous payload, so the last Payload must not be used after this call; on
    // the first call Payload is empty and nothing moves.
    _bufferStream.Advance(Payload.Count);
    var readHeaderTask = _bufferStream.FillBufferAsync((int)HeaderSize, cancel);
    return new ValueTask<bool>(ReadOneAsyncInternal(readHeaderTask, cancel));
  }
  private async Task<bool> ReadOneAsyncInternal(ValueTask<bool> readHeaderTask, CancellationToken cancel)
  {
    if (!await readHeaderTask) return false;
    if (!TryParseHeader(out var packetLength, out var channel)) return false;
    // Example: a header length of 20 leaves 12 payload bytes, and a length of exactly 8 gives an
    // empty payload, which the multiplexer treats as a channel close.
    var payloadLength = packetLength - (int)HeaderSize;
    if (!await _bufferStream.FillBufferAsync(payloadLength, cancel)) return false;
    Channel = channel;
    Payload = _bufferStream.Buffer.Slice(0, payloadLength);
    return true;
  }

  private bool TryParseHeader(out int length, out uint channel)
  {
    var totalLength = System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(_bufferStream.Buffer);
    if (totalLength > int.MaxValue) throw new NotSupportedException("packet length exceeds int.MaxValue");
    if (totalLength < HeaderSize) throw new InvalidDataException("packet length is smaller than the header size");
    length = (int)totalLength;
    channel = System.Buffers.Binary.BinaryPrimitives.ReadUInt32BigEndian(_bufferStream.Buffer.Slice(4, _bufferStream.Buffer.Count - 4));
    // Consumes the header so that the buffer starts at the payload for the FillBufferAsync that
    // follows.
    _bufferStream.Advance((int)HeaderSize);
    return true;
  }

  public void Dispose() => Close();

  public async ValueTask DisposeAsync()
  {
    if(!_leaveOpen) await _stream.DisposeAsync();
  }

  private void WriteHeaderToBuffer(Span<byte> buffer, uint channel, int payloadLength)
  {
    System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(buffer, (uint)(payloadLength + (int)HeaderSize));
    System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(buffer.Slice(4), channel);
  }

  public Task WriteAsync(uint channel, SegmentedPacket2 data, CancellationToken cancel)
  {
      var totalLength = data.CalculateTotalPacketLength();
      var buffer = System.Buffers.ArrayPool<byte>.Shared.Rent(totalLength);
      data.CopyTo(buffer);
      return WriteAsync(channel, new ArraySegment<byte>(buffer, 0, totalLength), cancel);
  }

  public async Task WriteAsync(uint channel, ArraySegment<byte> data, CancellationToken cancel)
  {
    if (data.Count > MaxPacketSize)
      throw new NotSupportedException("packet length exceeds MaxPacketSize");

    // Only the first 8 bytes of the rented array are written and sent, since the pool may return a
    // larger array.
    byte[] header = System.Buffers.ArrayPool<byte>.Shared.Rent((int)HeaderSize);
    WriteHeaderToBuffer(header, channel, data.Count);
    await _streamLock.WaitAsync(cancel);
    try
    {
      await _stream.WriteAsync(header.AsMemory(0, (int)HeaderSize), cancel);
      await _stream.WriteAsync(data, cancel);
      // The flush happens inside the lock, so each packet is pushed out whole before the next
      // writer starts.
      await _stream.FlushAsync(cancel);
    }
    finally
    {
      _streamLock.Release();
      System.Buffers.ArrayPool<byte>.Shared.Return(header);
    }
  }

  public void Close()
  {
    if(!_leaveOpen) _stream.Close();
  }

  private Stream _stream;
  private bool _leaveOpen;
}
