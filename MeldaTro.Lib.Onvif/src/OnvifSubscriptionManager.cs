/*
 * Configures an ONVIF device through its Media2 service so its metadata carries analytics and
 * events, then restarts the local metadata stream. It also reads the device's event topic set into
 * lists of element-name paths. Both flows get service clients from runtime data and logging and
 * connection settings from the metadata module. Each flow catches its exceptions and logs them
 * rather than throwing.
 */
using Microsoft.Extensions.Logging;
using MeldaTro.Sdk;
using System.Threading.Tasks;
using System.Xml;
using System.Linq;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifSubscriptionManager
    {
        private readonly OnvifMetadataModule _metadataModule;
        private readonly OnvifMetadataStreamer? _metadataStreamer;
        private readonly OnvifRuntimeData? _runtimeData;
        /// <summary>
        /// Fetched from the module on every use rather than stored.
        /// </summary>
        private ILogger Logger => _metadataModule.GetLogger();

        public OnvifSubscriptionManager(
            OnvifMetadataModule metadataModule,
            OnvifMetadataStreamer? streamer,
            OnvifRuntimeData runtimeData)
        {
            _metadataModule = metadataModule;
            _metadataStreamer = streamer;
            _runtimeData = runtimeData;
        }

        public async Task SubscribeTopicsAsync(IReadOnlyList<string> topics)
        {
            // Without runtime data no service client can be obtained, so the method returns before
            // logging anything.
            if (_runtimeData == null)
            {
                return;
            }

            Logger.LogDebug("Subscribing to topics: {topics}", string.Join(", ", topics));

            try
            {
                if (_metadataStreamer == null)
                {
                    return;
                }

                var _mediaProfile = _metadataStreamer.MediaProfile2;

                var media2Client = await _runtimeData.Helper.GetCachedClientAsync<ServiceReference1.Media2Client>();

                if (media2Client == null)
                {
                    return;
                }

                // A profile without a metadata configuration gets one added. Its token is replaced
                // by that of the first configuration the device reports as compatible with this
                // profile.
                if(_mediaProfile.Configurations.Metadata == null) // add metadata config if not already added to media profile
                {
                    ServiceReference1.MetadataConfiguration metadataConfiguration = new ServiceReference1.MetadataConfiguration
                    {
                        token = "DRAVOVIA-MetadataConfigToken",
                        Name = "DRAVOVIA-MetaDataConfig"
                    };

                    // Use a metadata configuration that exists on the device and suits the profile.
                    var compatibleConfigs = (await media2Client.GetMetadataConfigurationsAsync(null, _mediaProfile.token)).Configurations;
                    metadataConfiguration.token = compatibleConfigs?.FirstOrDefault()?.token!;

                    await media2Client.AddConfigurationAsync(_mediaProfile.token, _mediaProfile.Name, new[]
                    {
                        new ServiceReference1.ConfigurationRef
                        {
                            Type = "Metadata",
                            Token = metadataConfiguration.token
                        }

                    });
                }

                // The first configuration returned for the profile is taken as the one to edit;
                // First throws on an empty list, which lands in the catch below.
                ServiceReference1.MetadataConfiguration metadataConfig = (await media2Client.GetMetadataConfigurationsAsync(null, _mediaProfile.token)).Configurations.First(); // get added metadata config

                metadataConfig.Analytics = true;
                // An EventSubscription with no filter set is attached alongside Analytics = true
                // before the configuration is written back.
                metadataConfig.Events = new ServiceReference1.EventSubscription();

                await media2Client.SetMetadataConfigurationAsync(metadataConfig); // set analytics and event flags to true

                Logger.LogDebug("Metadata-Subscription: Successfully changed metadata configuration!");

                // The stream is stopped and started again only after the configuration call
                // succeeds; an earlier exception skips the restart.
                _metadataStreamer.StopStream();
                _metadataStreamer.StartMetaDataStream();

            }
            catch (Exception ex)
            {
                Logger.LogError("Metadata-Subscription: Exception in : SubscribeTopicsAsync "+ex.Message);
            }
        }

        /// <summary>
        /// Returns one array per topic, each holding the (namespace, local name) path from a
        /// topic-set root element down to an element that has a MessageDescription child; an empty
        /// namespace becomes null. Any failure yields an empty list instead of an exception.
        /// </summary>
        private async Task<List<(string? ns, string elementName)[]>> GetCameraTopicSet()
        {
            try
            {
            
                var connectionSettings = _metadataModule.PluginSettings?.DeviceSettings.ConnectionSettings as BaseConnectionSettings;

                if(connectionSettings == null)
                {
                    throw new Exception($"Could not get or cast {typeof(BaseConnectionSettings)}.");
                }

                uint port = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
                string scheme = connectionSettings.UseHTTPS ? "https" : "http";

                var endpointAddress = new EndpointAddress(new Uri($"{scheme}://{connectionSettings.Host}:{port}/onvif/device_service"));
                var client = _runtimeData?.Helper.CreateClientFromEndpoint<ServiceReference1.EventPortTypeClient>(endpointAddress);

                if (client != null)
                {
                    ServiceReference1.GetEventPropertiesResponse response = await client.GetEventPropertiesAsync(new ServiceReference1.GetEventPropertiesRequest());

                    List<(string? ns, string elementName)[]> tree = new List<(string? ns, string elementName)[]>();

                    // One list serves as the path stack for all top-level elements. It is reset
                    // and seeded with each root before recursion, and ToArray snapshots it
                    // whenever a topic is stored.
                    var singleTopic = new List<(string? ns, string elementName)>();
                    foreach (XmlElement el in response.TopicSet.Any!)
                    {
                        singleTopic.Clear();
                        singleTopic.Add((el.NamespaceURI == "" ? null : el.NamespaceURI, el.LocalName));
                        ExtractTopic(el, singleTopic, tree);
                    }

                    Logger.LogDebug("Metadata-Subscription: Successfully obtained camera topic set. Topic set contains {A0} event topics.", tree.Count);

                    return tree;
                }
                else
                {
                    Logger.LogError("Metadata-Subscription: Could not create event service client");
                    return new List<(string? ns, string elementName)[]>();
                }
            }
            catch(Exception ex)
            {
                Logger.LogError("Metadata-Subscription: Exception in GetCameraTopicSet() {A0}",ex.Message);
                return new List<(string? ns, string elementName)[]>();
            }
        }

        /// <summary>
        /// Depth-first walk: each child is pushed onto the path, walked, then popped, so the path
        /// always mirrors the current nesting. Example: A &gt; B &gt; C where C contains
        /// MessageDescription yields one topic [A, B, C]; a MessageDescription directly under A
        /// yields [A].
        /// </summary>
        private void ExtractTopic(XmlElement root, List<(string? ns, string elementName)> singleTopic, List<(string? ns, string elementName)[]> newtopicSet)
        {
            foreach (XmlElement node in root.ChildNodes)
            {
                // Matching is case-insensitive on both name and namespace. MessageDescription
                // marks the current path as a complete topic and is not descended into.
                if (node.LocalName.Equals("MessageDescription", StringComparison.OrdinalIgnoreCase) && node.NamespaceURI.Equals("http://www.onvif.org/ver10/schema", StringComparison.OrdinalIgnoreCase))
                {
                    newtopicSet.Add(singleTopic.ToArray());
                }
                else
                {
                    singleTopic.Add((node.NamespaceURI == "" ? null : node.NamespaceURI, node.LocalName));
                    ExtractTopic(node, singleTopic, newtopicSet);
                    singleTopic.RemoveAt(singleTopic.Count - 1);
                }
            }
        }
    }
}
