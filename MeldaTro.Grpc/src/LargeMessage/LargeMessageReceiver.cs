/*
 * Rebuilds one protobuf message from a sequence of chunks. ReceiveAsync copies each chunk's
 * payload into a pipe while a background task parses the message from the pipe's read side as a
 * stream. The loop stops at the chunk flagged IsLast or at the end of the sequence, then completes
 * the writer so the parser sees end of input. AsAsyncEnumerable turns a gRPC stream reader into
 * the sequence that ReceiveAsync consumes.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Grpc.Core;

namespace MeldaTro.Grpc.LargeMessage
{
    /// <summary>
    /// Handles receiving large messages for gRPC clients.
    /// </summary>
    public static class LargeMessageReceiver
    {
        /// <summary>
        /// Processes a stream of large message chunks directly from a gRPC client request.
        /// Parses the reassembled stream into the expected message type.
        /// </summary>
        public static async Task<T> ReceiveAsync<T>(
            IAsyncEnumerable<PluginLoader.LargeMessageChunk> chunks,
            MessageParser<T> parser,
            CancellationToken cancellationToken)
            where T : IMessage<T>
        {
            // FlushAsync waits once 4194304 bytes are written but not yet read by the parser, and
            // lets writing go on after reading brings that below 2097152.
            var pipe = new Pipe(new PipeOptions(
                pool: System.Buffers.MemoryPool<byte>.Shared,
                pauseWriterThreshold: 4194304,
                resumeWriterThreshold: 2097152,
                minimumSegmentSize: -1,
                useSynchronizationContext: true));

            var parseTask = Task.Run(async () =>
            {
                var stream = pipe.Reader.AsStream();
                try
                {
                    // ParseFrom keeps reading the stream as data arrives and returns only once the
                    // writer is completed, which the receive loop does below.
                    return parser.ParseFrom(stream);
                }
                finally
                {
                    await pipe.Reader.CompleteAsync();
                }
            }, cancellationToken);

            try
            {
                await foreach (var chunk in chunks.WithCancellation(cancellationToken))
                {
                    if (chunk.Payload.Length > 0)
                    {
                        var memory = pipe.Writer.GetMemory(chunk.Payload.Length);
                        chunk.Payload.Span.CopyTo(memory.Span);
                        pipe.Writer.Advance(chunk.Payload.Length);
                        await pipe.Writer.FlushAsync(cancellationToken);
                    }

                    // Chunks after the last one are never read, and an empty last chunk still ends
                    // the message.
                    if (chunk.IsLast)
                    {
                        break;
                    }
                }

                await pipe.Writer.CompleteAsync();
            }
            catch (Exception exception)
            {
                // Completing with the exception makes the parser's pending read fail instead of
                // waiting for more input.
                await pipe.Writer.CompleteAsync(exception);
                throw;
            }

            return await parseTask;
        }

        /// <summary>
        /// Converts an IAsyncStreamReader to an IAsyncEnumerable for easier async iteration.
        /// </summary>
        public static async IAsyncEnumerable<PluginLoader.LargeMessageChunk> AsAsyncEnumerable(
            IAsyncStreamReader<PluginLoader.LargeMessageChunk> reader,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
        {
            while (await reader.MoveNext(cancellationToken))
            {
                yield return reader.Current;
            }
        }
    }
}
