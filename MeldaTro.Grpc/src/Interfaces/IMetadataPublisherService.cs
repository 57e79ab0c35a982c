using GInsights.MessageBroker.Protos;
using Grpc.Core;
using System.Threading;

namespace MeldaTro.Grpc.Interfaces;

/// <summary>
/// Defines a publisher/subscriber service for distributing metadata frames, events, telemetry, and logs
/// from plugins to subscribed remote clients.
/// </summary>
public interface IMetadataPublisherService
{
    /// <summary>
    /// Adds a subscriber receiving metadata frames.
    /// </summary>
    /// <param name="info">Information about the subscribing client.</param>
    /// <param name="responseStream">The gRPC stream used to send metadata frames to the subscriber.</param>
    /// <param name="disconnectToken">Cancellation token that can be used to detect when the subscriber is disconnected.</param>
    void SubscribeMetadata(ClientInfo info, IServerStreamWriter<MetadataFrame> responseStream, CancellationToken disconnectToken);

    /// <summary>
    /// Publishes a metadata frame to all active metadata subscribers.
    /// </summary>
    /// <param name="frame">The metadata frame to broadcast.</param>
    void PushMetadata(MetadataFrame frame);
}
