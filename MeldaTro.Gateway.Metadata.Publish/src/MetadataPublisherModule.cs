/*
 * Drains forwarded metadata frames from the shared channel on a dedicated long-running task and
 * hands each one to the publisher service as a protobuf message. For every item it first pulls the
 * module id and UTC time out of the frame's nested groups, skipping frames that lack them, then
 * serializes the whole frame into a reused byte buffer. InitializeModule registers the channel and
 * publisher service that the constructor receives. Dispose only raises a flag that the loop checks
 * between batches.
 */
using System.Buffers;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Channels;
using GInsights.MessageBroker.Protos;
using Alvezo.Metadata;
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.MultiFormat;
using Alvezo.Modules.Feature.Https;
using Alvezo.Shared.Modules.Interfaces;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MeldaTro.Grpc.Interfaces;
using DataNode = Alvezo.Metadata.DataNode;

namespace MeldaTro.Gateway.Metadata.Publish;

public class MetadataPublisherModule(
        ILogger<MetadataPublisherModule> logger,
        ChannelReader<ForwardMetadataItem> forwardReader,
        IMetadataPublisherService publisher)
    : IMainEntry
    , IDisposable
{
    public const string MetadataPublisherHttpsClientName = "PluginLoaderGatewayMetadataPublisherClient";
    private ChannelReader<ForwardMetadataItem> myForwardReader = forwardReader;
    private IMetadataPublisherService myPublisher = publisher;
    private readonly ILogger<MetadataPublisherModule> _logger = logger;
    private bool _shutdown;

    public static void InitializeModule(IModuleInitialization init)
    {
        init.RegisterServices(r =>
        {
            // An infinite timeout means calls made through this named client are never cut off by
            // the client's own timer.
            r.Services.AddCoreFrameworkHttpsClient(MetadataPublisherHttpsClientName,
                c => { c.Timeout = Timeout.InfiniteTimeSpan; });

            r.Services.AddMetadataForwarding();
            r.Services.AddSingleton<IMetadataPublisherService, MetadataPublisherService>();
        });
    }

    public static readonly ActivitySource ActivitySrc = new ActivitySource("Gateway.Metadata.Forwarder");

    public async Task MainAsync(CancellationToken token = default)
    {
        // We need to create the task with long running, as we do have a blocking while condition in this case.
        // Just using Task.Run will still use the regular pools of threadpools, but not force the creation of a new thread.
        await Task.Factory.StartNew(() => PublishMetadataLoop(token), TaskCreationOptions.LongRunning).Unwrap();
    }

    private async Task PublishMetadataLoop(CancellationToken token)
    {
        var message_writer = new ArrayBufferWriter<byte>();
        // WaitToReadAsync returns false once the channel completes and throws if the token is
        // cancelled while waiting; both end the loop.
        while (!token.IsCancellationRequested && !_shutdown && await myForwardReader.WaitToReadAsync(token))
        {
            // Reads every item already queued before waiting again; a set _shutdown flag takes
            // effect only after this inner loop has emptied the queue.
            while (myForwardReader.TryRead(out var item))
            {
                try
                {
                    using Activity? activity = ActivitySrc.StartActivity("ForwardMetadata", ActivityKind.Producer);
                    
                    var frame = item.Frame;

                    // Frames without a source id, media channel or local time are dropped rather
                    // than published.
                    if (!TryExtractFrameContext(frame, out var moduleId, out int mediaChannel, out var utc))
                    {
                        _logger.LogDebug("Skipping frame: missing required context");
                        continue;
                    }

                    // Resetting the written count makes each frame start at offset zero in the
                    // reused buffer.
                    message_writer.Clear();
                    MultiFormatIo.Instance.WriteNode(frame, message_writer);
                    var frameData = message_writer.WrittenSpan;

                    // CopyFrom copies the written span, which matters because the next Clear
                    // reuses the same buffer memory.
                    var dto = new GInsights.MessageBroker.Protos.MetadataFrame
                    {
                        Id = Guid.NewGuid(),
                        Data = ByteString.CopyFrom(frameData),
                        ImageModuleId = moduleId,
                        UtcTime = Timestamp.FromDateTimeOffset(utc),
                    };

                    myPublisher.PushMetadata(dto);
                }
                catch (Exception ex) when (!token.IsCancellationRequested)
                {
                    // Per-frame failures are logged and the loop moves on; once the token is
                    // cancelled the exception escapes and ends the loop.
                    _logger.LogWarning(ex, "Failed to publish a metadata frame.");
                }
            }
        }
    }

    /// <summary>
    /// Checks source/video, gcoremediasource/mcglobalno and time/local in that order; outputs are
    /// reset up front, but a later miss returns false with earlier outputs already filled, so only
    /// a true result makes them usable.
    /// </summary>
    private static bool TryExtractFrameContext(DataNode.Group frame, out Guid moduleId, out int mediaChannel, out DateTimeOffset utc)
    {
        moduleId = Guid.Empty;
        mediaChannel = 0;
        utc = default;

        if (!frame.TryGet<DataNode.Group>(NodeNames.source.NodeName, out var source)) return false;
        if (!source.TryGet<DataNode.Uuid>(NodeNames.video.NodeName, out var moduleIdNode)) return false;
        moduleId = moduleIdNode.Value;

        if (!frame.TryGet<DataNode.Group>(NodeNames.gcoremediasource.NodeName, out var mediaSource)) return false;
        if (!mediaSource.TryGet<DataNode.Int>(NodeNames.mcglobalno.NodeName, out var mediaChannelNode)) return false;
        mediaChannel = mediaChannelNode.Value;

        if (!frame.TryGet<DataNode.Group>(NodeNames.time.NodeName, out var time)) return false;
        if (!time.TryGet<DataNode.DateTimeOffset>(NodeNames.local.NodeName, out var timeValue)) return false;
        // The local offset time becomes UTC, so 10:00 at +02:00 is stored as 08:00 at +00:00.
        utc = timeValue.Value.ToUniversalTime();

        return true;
    }

    public void Dispose()
    {
        _shutdown = true;
    }

}
