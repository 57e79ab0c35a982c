/*
 * Fans each published metadata frame out to every connected subscriber, keyed by client id so one
 * id has at most one live subscriber. SubscribeMetadata registers a subscriber, removes it when
 * the disconnect token fires, and blocks until then.
 */
using System.Collections.Concurrent;
using GInsights.MessageBroker.Protos;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MeldaTro.Grpc.Interfaces;

namespace MeldaTro.Gateway.Metadata.Publish;

public class MetadataPublisherService : IMetadataPublisherService
{
    private readonly ConcurrentDictionary<Guid, MetadataSubscriber> _subscribers = new ConcurrentDictionary<Guid, MetadataSubscriber>();
    private ILogger<MetadataPublisherService> logger;

    public MetadataPublisherService(ILogger<MetadataPublisherService> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Enumerating a ConcurrentDictionary needs no lock; a subscriber added or removed during the
    /// loop may or may not receive this frame.
    /// </summary>
    public void PushMetadata(MetadataFrame frame)
    {
        foreach (var subscriber in _subscribers.Values)
        {
            subscriber.PushMetadataFrame(frame);
        }
    }

    /// <summary>
    /// Blocks the calling thread on the token's wait handle until disconnect; a duplicate id is
    /// refused and the method returns at once.
    /// </summary>
    public void SubscribeMetadata(ClientInfo info, IServerStreamWriter<MetadataFrame> responseStream, CancellationToken disconnectToken)
    {
        var id = (Guid)info.Id;

        if (_subscribers.TryAdd(id, new MetadataSubscriber(responseStream, logger, disconnectToken)))
        {
            disconnectToken.Register(() =>
            {
                _subscribers.TryRemove(id, out _);
                logger.LogInformation("Metadata subscriber disconnected: Name = {name}, ID = {id}, Peer = {peer}", info.Name, id, info.Peer);
            });
            logger.LogInformation("Metadata subscriber connected: Name = {name}, ID = {id}, Peer = {peer}", info.Name, id, info.Peer);
            disconnectToken.WaitHandle.WaitOne();
        }
        else
        {
            logger.LogWarning("Connection refused: Another metadata subscriber with ID {id} is already connected to the gateway.", id);
        }
    }
}
