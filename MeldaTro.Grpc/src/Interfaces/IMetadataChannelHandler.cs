using System;
using System.Collections.Generic;

namespace MeldaTro.Grpc.Interfaces
{
    /// <summary>
    /// Defines the contract for METADATACHANNEL operations.
    /// </summary>
    public interface IMetadataChannelHandler
    {
        /// <summary>
        /// Subscribes to METADATACHANNEL notifications.
        /// </summary>
        /// <param name="subscriberId">Unique identifier for the subscriber.</param>
        void Subscribe(Guid subscriberId);

        /// <summary>
        /// Unsubscribes from METADATACHANNEL notifications.
        /// </summary>
        /// <param name="subscriberId">Unique identifier for the subscriber.</param>
        void Unsubscribe(Guid subscriberId);

        /// <summary>
        /// Notifies that active channels are being created with the specified global numbers.
        /// </summary>
        /// <param name="subscriberId">Unique identifier for the subscriber.</param>
        /// <param name="globalNumbers">The global numbers of active channels being created.</param>
        void NotifyActiveChannels(Guid subscriberId, IEnumerable<uint> globalNumbers);

        /// <summary>
        /// Forwards active channels to the specified PluginLoader clients.
        /// </summary>
        /// <param name="pluginLoaderIds">The IDs of PluginLoader clients to forward to.</param>
        void ForwardActiveChannelsToPluginLoaders(IEnumerable<Guid> pluginLoaderIds);
    }
}
