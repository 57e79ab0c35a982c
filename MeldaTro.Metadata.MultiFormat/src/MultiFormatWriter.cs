using Alvezo.Metadata.MultiFormat;
using System;
using System.Buffers;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MeldaTro.Metadata.MultiFormat;

/// <summary>
/// Provides functionality to write metadata frames to a stream using the multi-format metadata encoding scheme.
/// </summary>
/// <remarks>MultiFormatWriter serializes metadata frames and writes them to the specified stream, including frame
/// length and event information. Concurrent write and disposal operations should be avoided.</remarks>
/// <param name="target">The stream to which metadata frames will be written.</param>
/// <param name="leaveOpen">true to leave the target stream open after the MultiFormatWriter is disposed; otherwise, false.</param>
public class MultiFormatWriter(Stream target, bool leaveOpen) :
    IMetadataStreamWriter, IDisposable
{
    private readonly Stream _target = target;
    private readonly BinaryWriter _writer = new(target, System.Text.Encoding.UTF8, leaveOpen);

    /// <summary>
    /// Asynchronously writes a metadata frame to the target output, serializing its contents and event information.
    /// </summary>
    /// <param name="frame">The metadata frame to be written, including both event status and metadata content.</param>
    /// <param name="cancellationToken">A cancellation token that can be used to cancel the write operation before it completes.</param>
    public async ValueTask WriteFrameAsync(MetadataFrame frame, CancellationToken cancellationToken = default)
    {
        ArrayBufferWriter<byte> buffer = new(1024);
        MultiFormatIo.Instance.WriteNode(frame.Data, buffer);
        // The body is encoded first because its byte count must precede it on the wire.
        _writer.Write7BitEncodedInt(buffer.WrittenCount);
        _writer.Write(frame.IsEvent);
        // The BinaryWriter may buffer the length and flag, so flushing here keeps them ahead of
        // the body written directly to the stream.
        _writer.Flush();
        await _target.WriteAsync(buffer.WrittenMemory, cancellationToken);
        // Flushing after each frame lets a reader on the other side receive it without waiting for
        // later frames.
        await _target.FlushAsync(cancellationToken);
    }

    /// <summary>
    /// Releases all resources used by the current instance of the class.
    /// </summary>
    public void Dispose()
    {
        _writer.Dispose();
    }
}
