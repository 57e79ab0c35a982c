/*
 * Tracks which metadata channels subscribed clients report as active, and sends the matching image
 * module ids to plugin loaders. Clients call Subscribe, then report channel global numbers with
 * NotifyActiveChannels, and leave with Unsubscribe. These calls, a channel-mapping change and a
 * plugin loader connecting all rebuild the full list from both dictionaries and send it.
 */
#nullable enable
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using Models;
using PluginLoader;
using MeldaTro.Api.Interfaces;
using MeldaTro.Grpc.Interfaces;

namespace MeldaTro.Gateway.Service
{
    public class MetadataChannelHandler : IMetadataChannelHandler
    {
        private readonly IPluginLoaderClientManager _plClientManager;
        private readonly IModuleToMediaChannelMap _moduleToMediaChannel;
        private readonly ILogger _logger;

        /// <summary>
        /// Entries remain after a client unsubscribes, but only clients still in _subscribedClients
        /// count.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IEnumerable<uint>> _activeChannels = [];
        /// <summary>
        /// The first Subscribe stores 0 and each later one adds 1, so Unsubscribe can detect a
        /// re-subscription during its delay.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, int> _subscribedClients = [];
        private readonly Lock _notifyActiveChannelsCs = new Lock();

        public MetadataChannelHandler(IPluginLoaderClientManager plClientManager, IModuleToMediaChannelMap moduleToMediaChannel, ILogger<MetadataChannelHandler> logger)
        {
            _plClientManager = plClientManager;
            _moduleToMediaChannel = moduleToMediaChannel;
            _logger = logger;

            // A newly connected plugin loader gets only its own copy of the current list.
            _plClientManager.OnClientConnected += (client, isReconnect) => ForwardActiveChannelsToPluginLoaders([client.Id]);
            _moduleToMediaChannel.OnMappingChanged += ForwardActiveChannelsToAllPluginLoaders;
        }

        public void Subscribe(Guid subscriberId)
        {
            _subscribedClients.AddOrUpdate(subscriberId, (id) => 0, (id, cnt) => cnt + 1);
            ForwardActiveChannelsToAllPluginLoaders();
        }

        public void Unsubscribe(Guid subscriberId)
        {
            if (_subscribedClients.TryGetValue(subscriberId, out int cnt))
            {
                Task.Run(async () =>
                {
                    // Wait a moment in case the client re-connects quickly (e.g. after a restart)
                    await Task.Delay(TimeSpan.FromSeconds(10));
                    // Removes only if the count still equals the value read before the delay.
                    // Example: 1 is read, the client subscribes again and the count becomes 2, so
                    // removal fails and the client stays.
                    if (_subscribedClients.TryRemove(new KeyValuePair<Guid, int>(subscriberId, cnt)))
                        ForwardActiveChannelsToAllPluginLoaders();
                });
            }
            else
            {
                _logger.LogWarning("[MetadataChannelHandler] Attempted to unsubscribe client {clientId} which was not subscribed", subscriberId);
            }
        }

        public void NotifyActiveChannels(Guid subscriberId, IEnumerable<uint> globalNumbers)
        {
            lock (_notifyActiveChannelsCs)
            {
                // Replaces the client's previous list rather than merging with it.
                _activeChannels[subscriberId] = globalNumbers;
                ForwardActiveChannelsToAllPluginLoaders();
            }
        }

        public void ForwardActiveChannelsToPluginLoaders(IEnumerable<Guid> pluginLoaderIds)
        {
            // Unions subscribed clients' channels, removes duplicates, and drops unmapped numbers.
            // Example: {3,5} and {5,7}, with only 3 and 7 mapped, give two module ids.
            var imgModuleIds = _subscribedClients.Keys
                .SelectMany(clientId => _activeChannels.TryGetValue(clientId, out var ch) ? ch : Array.Empty<uint>())
                .Distinct()
                .SelectMany(globalId => _moduleToMediaChannel.TryGetModuleId(globalId, out var id) ? [((Uuid)id)] : Array.Empty<Uuid>())
                .ToList();

            var activeChannelsParams = new ActiveMetadataChannelsParams();
            activeChannelsParams.ImageModuleIds.AddRange(imgModuleIds);

            // Unknown plugin loader ids are skipped, and every loader receives the same params
            // object.
            foreach (var pluginLoaderId in pluginLoaderIds)
                if (_plClientManager.TryGetPluginLoaderClient(pluginLoaderId, out var plClient))
                {
                    plClient.SendCommand(new PluginCommandWrapper
                    {
                        Instance = Guid.Empty,
                        ClientId = pluginLoaderId,
                        ActiveMetadataChannelsParams = activeChannelsParams
                    });
                }
        }

        private void ForwardActiveChannelsToAllPluginLoaders()
        {
            ForwardActiveChannelsToPluginLoaders(_plClientManager.ConnectedClients.Select(c => c.Key));
        }
    }
}
