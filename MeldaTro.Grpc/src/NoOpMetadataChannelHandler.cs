using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using MeldaTro.Grpc.Interfaces;

namespace MeldaTro.Grpc
{
    /// <summary>
    /// No-op implementation of IMetadataChannelHandler.
    /// This handler logs operations but doesn't implement actual channel subscription logic.
    /// </summary>
    /// <remarks>
    /// Initializes a new instance of the NoOpMetadataChannelHandler.
    /// </remarks>
    /// <param name="logger">Logger for diagnostic output.</param>
    public sealed class NoOpMetadataChannelHandler(ILogger<NoOpMetadataChannelHandler> logger) : IMetadataChannelHandler
    {
        /// <summary>
        /// No state is kept, so repeated or unknown ids only produce log entries.
        /// </summary>
        public void Subscribe(Guid subscriberId)
        {
            logger.LogDebug("No-op metadata handler subscribed client {SubscriberId}", subscriberId);
        }

        public void Unsubscribe(Guid subscriberId)
        {
            logger.LogDebug("No-op metadata handler unsubscribed client {SubscriberId}", subscriberId);
        }

        /// <summary>
        /// The channel numbers are never enumerated, so a lazy or null sequence causes no work or
        /// error.
        /// </summary>
        public void NotifyActiveChannels(Guid subscriberId, IEnumerable<uint> globalNumbers)
        {
            logger.LogDebug("No-op metadata handler received active channels for client {SubscriberId}", subscriberId);
        }

        /// <summary>
        /// Loader ids are likewise never enumerated or logged.
        /// </summary>
        public void ForwardActiveChannelsToPluginLoaders(IEnumerable<Guid> pluginLoaderIds)
        {
            logger.LogDebug("No-op metadata handler received plugin loader forwarding request");
        }
    }
}
