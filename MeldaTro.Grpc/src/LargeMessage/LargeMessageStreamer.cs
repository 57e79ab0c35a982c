/*
 * Splits one protobuf message into chunks for sending. A background task serializes the message
 * into a pipe, while SendAsync reads from that pipe, cuts off slices of exactly chunkSize bytes
 * and hands each to sendChunkAsync. When the writer finishes, whatever is left, possibly nothing,
 * goes out as a final chunk flagged IsLast. Every chunk carries the same message ID and total
 * size, with ChunkIndex counting up from 0.
 */
using System;
using System.Buffers;
using System.IO.Pipelines;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;

namespace MeldaTro.Grpc.LargeMessage
{
    /// <summary>
    /// Handles streaming large messages that exceed gRPC's message size limit using Pipes.
    /// Uses Producer-Consumer pattern to decouple serialization from network transmission.
    /// </summary>
    public static class LargeMessageStreamer
    {
        public const int DefaultChunkSize = 524288;

        /// <summary>
        /// Streams a large message by serializing it in chunks and sending them via the provided stream writer.
        /// </summary>
        /// <param name="message">The protobuf message to serialize and send.</param>
        /// <param name="messageId">Unique identifier for the message.</param>
        /// <param name="sendChunkAsync">Function to send a chunk.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="chunkSize">Size of each chunk. Default 512 KB.</param>
        public static async Task SendAsync(
            IMessage message,
            uint messageId,
            Func<PluginLoader.LargeMessageChunk, CancellationToken, Task> sendChunkAsync,
            CancellationToken cancellationToken,
            int chunkSize = DefaultChunkSize)
        {
            // The full serialized length is known up front, so every chunk can report TotalSize.
            var totalSize = message.CalculateSize();
            // Serialization pauses while four chunks' worth of bytes sit unread and resumes once
            // the reader has brought that down to two.
            var pipe = new Pipe(new PipeOptions(
                pool: MemoryPool<byte>.Shared,
                pauseWriterThreshold: chunkSize * 4,
                resumeWriterThreshold: chunkSize * 2,
                minimumSegmentSize: chunkSize,
                useSynchronizationContext: true));

            var writeTask = Task.Run(async () =>
            {
                try
                {
                    message.WriteTo(pipe.Writer.AsStream());
                    await pipe.Writer.CompleteAsync();
                }
                catch (Exception exception)
                {
                    // Handing the exception to the pipe makes the reader's next ReadAsync throw
                    // it, which ends SendAsync.
                    await pipe.Writer.CompleteAsync(exception);
                }
            }, cancellationToken);

            var chunkIndex = 0;
            try
            {
                while (true)
                {
                    var result = await pipe.Reader.ReadAsync(cancellationToken);
                    var buffer = result.Buffer;

                    // With the default 524288, a 1200000-byte message gives chunks 0 and 1 of
                    // 524288 bytes each and a last chunk 2 of 151424 bytes. A size that divides
                    // exactly ends with an empty last chunk, and an empty message sends only chunk
                    // 0.
                    while (buffer.Length >= chunkSize)
                    {
                        var chunkData = buffer.Slice(0, chunkSize);
                        var chunk = new PluginLoader.LargeMessageChunk
                        {
                            MessageId = messageId,
                            ChunkIndex = chunkIndex++,
                            TotalSize = totalSize,
                            IsLast = false,
                            Payload = ToByteString(chunkData)
                        };
                        await sendChunkAsync(chunk, cancellationToken);
                        buffer = buffer.Slice(chunkSize);
                    }

                    if (result.IsCompleted)
                    {
                        var chunk = new PluginLoader.LargeMessageChunk
                        {
                            MessageId = messageId,
                            ChunkIndex = chunkIndex++,
                            TotalSize = totalSize,
                            IsLast = true,
                            Payload = ToByteString(buffer)
                        };
                        await sendChunkAsync(chunk, cancellationToken);
                        break;
                    }

                    // Marking the start as consumed and the end as examined keeps a short
                    // remainder in the pipe and makes the next ReadAsync wait for more data.
                    pipe.Reader.AdvanceTo(buffer.Start, buffer.End);
                }
            }
            finally
            {
                await pipe.Reader.CompleteAsync();
                // Awaiting the writer makes sure serialization has stopped before the method
                // returns.
                await writeTask;
            }
        }

        private static ByteString ToByteString(in ReadOnlySequence<byte> sequence)
        {
            if (sequence.IsEmpty)
            {
                return ByteString.Empty;
            }

            // The bytes are copied out because pipe memory is reused once the reader advances, and
            // the new array is then wrapped without a second copy.
            var bytes = new byte[sequence.Length];
            sequence.CopyTo(bytes);
            return UnsafeByteOperations.UnsafeWrap(bytes);
        }
    }
}
