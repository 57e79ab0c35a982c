using Alvezo.Metadata;
using Alvezo.Metadata.MultiFormat;
using System;
using System.Buffers;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MeldaTro.Metadata.MultiFormat;

/// <summary>
/// Provides methods to read metadata frames from a stream using a multi-format encoding.
/// </summary>
/// <remarks>MultiFormatReader encapsulates the logic required to parse metadata frames that may be encoded in
/// multiple formats within a single stream. This class is suitable for scenarios where metadata frames are streamed
/// over binary channels and require asynchronous reading. It is not thread-safe; concurrent reads should be avoided
/// unless explicitly synchronized by the caller.</remarks>
/// <param name="stream">The stream containing the multi-format encoded data to read. The stream is owned by the
/// MultiFormatReader and may be closed depending on the leaveOpen parameter.</param>
/// <param name="leaveOpen">true to leave the underlying stream open after the MultiFormatReader is disposed; otherwise, false.</param>
public class MultiFormatReader(Stream stream, bool leaveOpen) :
    IMetadataStreamReader, IDisposable
{
    private readonly Stream _stream = stream;
    private readonly BinaryReader _reader = new(stream, System.Text.Encoding.UTF8, leaveOpen);

    /// <summary>
    /// Asynchronously reads the next metadata frame from the underlying stream.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the read operation.</param>
    /// <returns>A task that represents the asynchronous read operation. The task result contains the next metadata frame, or
    /// null if the end of the stream is reached.</returns>
    /// <exception cref="FormatException">Thrown when the data in the stream cannot be parsed as a metadata frame.</exception>
    public async Task<MetadataFrame?> ReadFrameAsync(CancellationToken cancellationToken = default)
    {
        int length;
        bool isEvent;

        try
        {
            // A 7-bit encoded int spends one byte per seven bits, so a length of 300 takes two
            // bytes. Hitting end of stream here, before any byte of a frame, is what yields null.
            length = _reader.Read7BitEncodedInt();
            // The decoder can return a negative value when the high bit of the fifth byte is set,
            // so reject it before it is used as a count.
            if (length < 0)
            {
                throw new FormatException("invalid frame length");
            }

            // The flag byte follows the length, matching the order the writer emits them.
            isEvent = _reader.ReadBoolean();

            var body = await ReadBodyAsync(length, cancellationToken);

            if (!MultiFormatIo.Instance.TryReadNode(body.Span, out var node))
            {
                throw new FormatException("could not read data");
            }

            return new MetadataFrame((DataNode.Group)node, isEvent);
        }
        catch (EndOfStreamException)
        {
            return null;
        }
    }

    private async Task<ReadOnlyMemory<byte>> ReadBodyAsync(int length, CancellationToken cancellationToken)
    {
        const int ChunkSize = 81920;
        // Capacity is capped at one chunk so a large claimed length does not allocate up front;
        // Max keeps it at least 1 for a zero-length body, which skips the loop.
        ArrayBufferWriter<byte> body = new(Math.Max(1, Math.Min(length, ChunkSize)));
        int remaining = length;
        while (remaining > 0)
        {
            // Reading in slices of at most 81920 bytes lets the buffer grow only as data actually
            // arrives; a 200000-byte body is read as 81920, 81920 and 36160.
            int size = Math.Min(remaining, ChunkSize);
            var chunk = body.GetMemory(size)[..size];
            // ReadExactlyAsync throws EndOfStreamException on a short stream, so a truncated body
            // also ends in a null result rather than a partial frame.
            await _stream.ReadExactlyAsync(chunk, cancellationToken);
            body.Advance(size);
            remaining -= size;
        }

        return body.WrittenMemory;
    }

    /// <summary>
    /// Releases all resources used by the current instance of the class.
    /// </summary>
    public void Dispose()
    {
        _reader.Dispose();
    }
}
