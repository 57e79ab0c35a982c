/*
 * Queues frames for one gRPC subscriber and writes them to its response stream from a dedicated
 * long-running task started in the constructor. PushMetadataFrame only enqueues, so a slow stream
 * never delays the publisher; the disconnect token both completes the queue and stops the writer
 * loop.
 */
using System.Threading.Channels;
using GInsights.MessageBroker.Protos;
using Grpc.Core;
using Microsoft.Extensions.Logging;

namespace MeldaTro.Gateway.Metadata.Publish;

public class MetadataSubscriber
{
    private readonly IServerStreamWriter<MetadataFrame> _responseStream;
    private readonly CancellationToken _disconnectToken;
    private readonly ILogger _logger;
    /// <summary>
    /// Holds up to 50,000 frames per subscriber; beyond that the oldest queued frame is discarded
    /// to make room.
    /// </summary>
    private readonly Channel<MetadataFrame> _metadataFrames = Channel.CreateBounded<MetadataFrame>(new BoundedChannelOptions(50_000) {
        FullMode = BoundedChannelFullMode.DropOldest,
        SingleReader = true,
        SingleWriter = false,
        AllowSynchronousContinuations = false
    });

    public MetadataSubscriber(
        IServerStreamWriter<MetadataFrame> responseStream,
        ILogger logger,
        CancellationToken disconnectToken)
    {
        _responseStream = responseStream;
        _disconnectToken = disconnectToken;
        _logger = logger;

        // After completion TryWrite returns false, so frames pushed after disconnect are silently
        // dropped.
        _disconnectToken.Register(() => _metadataFrames.Writer.Complete());

        Task.Factory.StartNew(WriteMetadataLoop, TaskCreationOptions.LongRunning);
    }

    public void PushMetadataFrame(MetadataFrame frame)
    {
        _metadataFrames.Writer.TryWrite(frame);
    }

    public async Task WriteMetadataLoop()
    {
        while (!_disconnectToken.IsCancellationRequested && await _metadataFrames.Reader.WaitToReadAsync(_disconnectToken))
        {
            while (_metadataFrames.Reader.TryRead(out var frame))
            {
                try
                {
                    // Frames are written one at a time in queue order; a failed write is logged
                    // and the next frame is still attempted.
                    await _responseStream.WriteAsync(frame, _disconnectToken);
                }
                catch (RpcException rex) when (!_disconnectToken.IsCancellationRequested)
                {
                    _logger.LogWarning(rex, "Failed to write metadata frame via gRPC (StatusCode={status}).", rex.StatusCode);
                }
                catch (Exception ex) when (!_disconnectToken.IsCancellationRequested)
                {
                    _logger.LogWarning(ex, "Failed to write metadata frame via gRPC (non-gRPC error)");
                }
            }
        }
    }
}
