/*
 * Bridges an ONVIF camera's event topics and RTSP metadata stream into the plugin's metadata
 * pipeline. When runtime data arrives, OnRuntimeDataReady fetches the camera's topic set over the
 * event service, turns each topic's message description into a keyed XML template saved to disk,
 * and only then starts the XML converter and the RTSP streamer, which writes into the converter's
 * writer. The fetched topic set is cached in a field and reused by HandleGetExtensionSchemas,
 * which maps the same XML into extension schema DTOs. Disposal releases the streamer before the
 * base cleanup runs.
 */
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Linq;
using PluginLoader;
using PluginLoader.Modules;
using Alvezo.Metadata;
using static Alvezo.Metadata.DataNode;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Metadata;
using MeldaTro.Sdk.Modules;

namespace MeldaTro.Lib.Onvif
{
    public class OnvifMetadataModule : MetadataModuleBase, IOnvifModule, IOnvifMetadataModule
    {
        /// <summary>
        /// Created, and any earlier instance disposed, on each OnRuntimeDataReady call that has a
        /// profile; null until then.
        /// </summary>
        private OnvifMetadataStreamer? _metadataStreamer;

        private readonly string _templatesPath;

        private IStreamSettings? _streamSettings;

        /// <summary>
        /// Cache of the camera topic elements, shared by template generation at startup and by
        /// HandleGetExtensionSchemas; an empty array means the last fetch failed.
        /// </summary>
        private XmlElement[]? _cameraTopicSet;

        public OnvifRuntimeData? RuntimeData { get; set; }

        public ServiceReference1.Profile? Profile { get; set; }

        public ServiceReference1.MediaProfile? Profile2 { get; set; }

        /// <summary>
        /// Strict accessor: reading before a value is assigned throws, unlike GetStreamSettings,
        /// which falls back to defaults.
        /// </summary>
        public IStreamSettings StreamSettings
        {
            get
            {
                if (_streamSettings is null)
                    throw new Exception("StreamSettings is not set yet. Please set it before using the module.");
                return _streamSettings;
            }
            set => _streamSettings = value;
        }

        public BaseConnectionSettings GetConnectionSettings()
        {
            return PluginSettings.DeviceSettings.ConnectionSettings;
        }

        public Guid VideoId { get; set; } = Guid.Empty;

        public OnvifMetadataModule()
            : base()
        {
            // The loader's "MetadataTemplates", the folder its ONVIF XML converter reads templates from.
            _templatesPath = Path.Combine(AppContext.BaseDirectory, "MetadataTemplates");
        }

        public ILogger GetLogger() => Logger;

        /// <summary>
        /// Returns a fresh default StreamSettings when none is set, without storing it, so every
        /// call in that state gets a new instance.
        /// </summary>
        public IStreamSettings GetStreamSettings()
        {
            if (_streamSettings != null)
            {
                return _streamSettings;
            }
            return new StreamSettings();
        }

        public void OnAfterSettingsChanged()
        {
        }

        /// <summary>
        /// Must run after keyed templates are generated, so the converter can find the saved
        /// template files when it starts processing.
        /// </summary>
        private void InitXmlConverter(IReadOnlyDictionary<string, Guid> videoSourceToModuleId)
        {
            InitializeOnvifXmlConverter(videoSourceToModuleId, "unknown");

            if (OnvifXmlConverter is null)
                throw new InvalidOperationException("Failed to initialize ONVIF XML converter. Ensure IOnvifXmlMetadataConverterFactory is registered.");
            // Start background processing
            OnvifXmlConverter.Run();
        }

        /// <summary>
        /// Passes the isEvent flag through as the first argument of SendMetadataFrame.
        /// </summary>
        private void HandleMetadataFrame(Group frame, bool isEvent)
        {
            SendMetadataFrame(isEvent, frame);
        }

        /// <summary>
        /// Without RuntimeData there is no helper to build the event client and no video source map
        /// for the converter, so nothing is started.
        /// </summary>
        public void OnRuntimeDataReady()
        {
            if (RuntimeData == null)
            {
                Logger.LogWarning("RuntimeData is still null after OnRuntimeDataReady() is called.");
                return;
            }

            // 1. Get Camera Topics
            // Use camera topic set from device and generate keyed templates once
            Task.Run(async () =>
                {
                    try
                    {
                        Logger.LogDebug("HandleGetExtensionSchemas: Fetching camera topic set...");
                        _cameraTopicSet = await GetCameraTopicSet();

                        GenerateKeyedTemplates(_cameraTopicSet);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogWarning("Could not get topic set from camera: {Message}", ex.Message);
                    }
                }).Wait();

            // Runs even when the topic fetch failed, so the converter starts with whatever
            // templates already exist on disk.
            InitXmlConverter(RuntimeData.VideoSourceToModuleId.AsReadOnly());

            // 2. Start metadata streaming if profile(s) are available
            if (Profile is not null || Profile2 is not null)
            {
                // Disposing first means a repeated OnRuntimeDataReady call does not leave an older
                // RTSP streamer running.
                _metadataStreamer?.Dispose();
                // The converter's Writer is handed to the streamer, so metadata read from RTSP
                // flows into the converter started just above.
                _metadataStreamer = new OnvifMetadataStreamer(this, Guid.NewGuid(), "metadata", Profile, Profile2, OnvifXmlConverter!.Writer);
                var logger = Logger;
                logger.LogDebug($"RTSP: Added streamer for metadata streaming {Profile2?.Name} on head {Profile2?.Configurations.VideoSource}.");

                // Start streaming - this will open the RTSP connection and read metadata
                try
                {
                    _metadataStreamer.StartMetaDataStream();
                    Logger.LogDebug("RTSP: Metadata streaming started successfully.");
                }
                catch (Exception ex)
                {
                    // A start failure is only logged; the streamer object is still kept in the
                    // field and disposed later.
                    Logger.LogWarning(ex, "RTSP: Failed to start metadata streaming: {Message}", ex.Message);
                }
            }
            else
            {
                Logger.LogWarning("RTSP: No valid profile found for metadata streaming (Profile: {HasProfile}, Profile2: {HasProfile2})", Profile is not null, Profile2 is not null);
            }
        }

        /// <summary>
        /// Retrieves the camera's supported topic set by querying the ONVIF event service.
        /// </summary>
        /// <returns>
        /// An array of <see cref="XmlElement"/> representing the topic definitions; empty array if no client could be created or an error occurs.
        /// </returns>
        private async Task<XmlElement[]> GetCameraTopicSet()
        {
            try
            {
                // Same settings object that GetConnectionSettings returns.
                var settings = PluginSettings.DeviceSettings.ConnectionSettings;
                var port = settings.UseHTTPS ? settings.HTTPSPort : settings.Port;
                var scheme = settings.UseHTTPS ? "https" : "http";
                var eventUri = new Uri($"{scheme}://{settings.Host}:{port}/onvif/device_service");
                var endpointAddress = new System.ServiceModel.EndpointAddress(eventUri);

                // The client is null when RuntimeData is null, which leads to the error log and
                // empty result below.
                var eventClient =
                    RuntimeData?.Helper.CreateClientFromEndpoint<ServiceReference1.EventPortTypeClient>(
                        endpointAddress);

                if (eventClient is not null)
                {
                    var topics = await eventClient.GetEventPropertiesAsync(new ServiceReference1.GetEventPropertiesRequest());
                    Logger.LogDebug("Metadata Module: Successfully obtained camera topic set.");
                    var _ = topics.TopicExpressionDialect;
                    // The Any array holds the raw topic XML elements that both template and schema
                    // generation parse.
                    return topics.TopicSet.Any;
                }

                Logger.LogError("Metadata Module: Could not create event service client");
                return [];
            }
            catch (Exception ex)
            {
                Logger.LogError("Metadata Module: Exception in GetCameraTopicSet() {A0}", ex.Message);
                return [];
            }
        }

        /// <summary>
        /// Converts a set of topic XML elements into extension schemas by extracting parent paths.
        /// </summary>
        /// <param name="elements">Array of topic XML elements.</param>
        /// <returns>List of <see cref="ExtensionSchema"/>.</returns>
        public List<ExtensionSchema> GenerateExtensionSchemas(XmlElement[] elements)
        {
            var schemas = new List<ExtensionSchema>();

            foreach (XmlElement element in elements)
            {
                // Each topic element is reparsed as LINQ to XML, and every MessageDescription
                // descendant is paired with its parent's local name, falling back to
                // "UnknownParent" at the root.
                foreach (var mitem in XElement.Parse(element.OuterXml).Descendants()
                             .Where(e => e.Name.LocalName == "MessageDescription")
                             .Select(e => new
                             {
                                 Element = e,
                                 ParentName = e.Parent?.Name.LocalName ?? "UnknownParent",
                                 TopicAttr = e.Parent?.Attribute(XName.Get("topic",
                                         "http://docs.oasis-open.org/wsn/t-1"))
                                     ?.Value
                             }))
                {
                    // A failing description is logged and skipped, so one bad topic does not stop
                    // schemas for the rest.
                    try
                    {
                        var extensionSchema = ExtensionSchemaConverter.ConvertFromXml(mitem.Element,
                            mitem.ParentName);
                        if (extensionSchema is not null)
                            schemas.Add(extensionSchema);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogDebug(
                            "GenerateMappingData: Exception while converting XML to extension schema: {Message} /n {xmlMsg}",
                            ex.Message, mitem);
                    }
                }
            }

            return schemas;
        }

        /// <summary>
        /// Returns true only if at least one new template was added. Elements whose converted
        /// template lacks a key attribute are dropped without a log entry.
        /// </summary>
        public bool GenerateKeyedTemplates(XmlElement[] elements)
        {
            // Generated keyed templates
            var keyedTemplates = new List<XElement>();
            // Keys that are already known
            HashSet<string> existingKeys = new(OnvifXmlConverter?.TopicKeys ?? []);

            // Cache XNamespaces for resolving XSD/XSI attributes
            Dictionary<string, string> ns;
            XElement element;

            foreach (var xmlElement in elements)
            {
                var doc = XElement.Parse(xmlElement.OuterXml);

                // Collect namespaces
                ns = CollectNamespaces(doc);

                foreach (var (messageDescription, topic) in FindTopicsWithMessages(doc))
                {
                    try
                    {
                        element = KeyedTemplateConverter.ConvertFromXml(messageDescription, out string topicPath, ns);
                        string keyValue = element.Attribute("key")?.Value;

                        if (keyValue != null)
                        {
                            // Add returns false for a key already seen, which also filters the
                            // repeated descriptions that FindTopicsWithMessages yields for nested
                            // topic elements.
                            if (existingKeys.Add(keyValue))
                            {
                                keyedTemplates.Add(element);
                                // Each accepted template is written to disk at once, not batched
                                // after the loop.
                                SaveKeyedTemplate(element, topicPath);
                            }
                            else
                            {
                                Logger.LogDebug("Keyed template with key '{Key}' already exists, skipping.", keyValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Conversion errors, including exceptions raised while saving, are logged
                        // at debug level and skipped per description.
                        Logger.LogDebug(
                            "GenerateMappingData: Exception while converting XML to extension schema: {Message} /n {xmlMsg}",
                            ex.Message, messageDescription);
                    }
                }
            }

            return keyedTemplates.Count > 0;
        }

        /// <summary>
        /// Handles the command "GetExtensionSchemas" to retrieve camera topic information.
        /// This method obtains the camera's topic set and maps it to extension schemas.
        /// </summary>
        /// <param name="param">Parameters for the GetExtensionSchemas command.</param>
        /// <returns>
        /// A task that represents the asynchronous operation, containing the result of the command execution.
        /// Returns the extension schemas in <see cref="ExtensionSchemaList"/> on success.
        /// </returns>
        public async Task<PluginCommandReturnValue> HandleGetExtensionSchemas(GetExtensionSchemasParams param)
        {
            try
            {
                Logger.LogDebug("HandleGetExtensionSchemas: Checking cached camera topic set...");

                // A cached empty array counts as missing, so a failed startup fetch is retried on
                // each command call.
                if (_cameraTopicSet == null || _cameraTopicSet.Length == 0)
                {
                    Logger.LogDebug("HandleGetExtensionSchemas: Fetching camera topic set...");
                    _cameraTopicSet = await GetCameraTopicSet();
                }
                else
                {
                    Logger.LogDebug("HandleGetExtensionSchemas: Using cached camera topic set.");
                }

                // GetCameraTopicSet never returns null; this check catches the empty result it
                // returns on failure.
                if (_cameraTopicSet == null || _cameraTopicSet.Length == 0)
                {
                    Logger.LogWarning("HandleGetExtensionSchemas: No topic set received from camera.");
                    return new PluginCommandReturnValue
                    {
                        Status = PluginCommandReturnValue.Types.PluginCommandStatus.Error,
                        InfoMessage = "No topic set received from camera."
                    };
                }

                Logger.LogDebug("HandleGetExtensionSchemas: Mapping topic set to extension schemas...");

                // generate schemas via converter
                var schemas = GenerateExtensionSchemas(_cameraTopicSet);

                // An Error status is returned when the topic set exists but no MessageDescription
                // converts successfully.
                if (schemas == null || schemas.Count == 0)
                {
                    Logger.LogWarning("HandleGetExtensionSchemas: No extension schemas could be mapped from topic set.");
                    return new PluginCommandReturnValue
                    {
                        Status = PluginCommandReturnValue.Types.PluginCommandStatus.Error,
                        InfoMessage = "No extension schemas could be mapped from topic set."
                    };
                }

                var list = new ExtensionSchemaList();
                // Each schema is mapped to its DTO form before being added to the command's return
                // list.
                var dtos = schemas.Select(s => s.MapToDto());
                list.Items.AddRange(dtos);

                Logger.LogDebug("HandleGetExtensionSchemas: Successfully mapped {Count} extension schemas.",
                    list.Items.Count);

                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.Ok,
                    ReturnValueGetExtensionSchemas = list
                };
            }
            catch (Exception ex)
            {
                // Any exception becomes an Error result carrying the exception message, so the
                // command never throws to its caller.
                Logger.LogError(ex, "HandleGetExtensionSchemas: Exception occurred.");
                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.Error,
                    InfoMessage = ex.Message
                };
            }
        }

        public void SaveKeyedTemplate(XElement keyedTemplate, string topicPath)
        {
            // Save generated keyed templates to MetadataTemplates, where the converter looks them up
            string outDir = Path.Combine(_templatesPath, "GeneratedTemplates");
            // CreateDirectory sits outside the try, so its exceptions reach the caller, which in
            // GenerateKeyedTemplates logs them per description.
            Directory.CreateDirectory(outDir);
            // Both separator characters become underscores so the topic path forms one file name.
            // For example, "tns1:RuleEngine/CellMotionDetector/Motion" becomes
            // "tns1:RuleEngine_CellMotionDetector_Motion.xml". The same topic path overwrites the
            // earlier file.
            var safeName = topicPath.Replace(Path.DirectorySeparatorChar, '_')
                .Replace(Path.AltDirectorySeparatorChar, '_');
            var fileName = Path.Combine(outDir, safeName + ".xml");
            try
            {
                // Save errors are logged here and not rethrown, so the template still counts as
                // generated.
                keyedTemplate.Save(fileName);
                Logger.LogDebug("Saved keyed template to {FileName}", fileName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to save keyed template to {FileName}", fileName);
            }
        }

        private static Dictionary<string, string> CollectNamespaces(XElement root)
        {
            var ns = new Dictionary<string, string>();

            foreach (var attr in root.Attributes())
            {
                if (attr.IsNamespaceDeclaration)
                {
                    // The default namespace declaration (xmlns="...") is stored under the empty
                    // key. A prefixed one such as xmlns:tt="..." is stored under "tt".
                    var prefix = attr.Name.LocalName == "xmlns" ? "" : attr.Name.LocalName;
                    ns[prefix] = attr.Value;
                }
            }

            return ns;
        }

        private static IEnumerable<(XElement MessageDescription, XElement Topic)> FindTopicsWithMessages(
            XElement root)
        {
            // An element counts as a topic if any attribute with local name "topic", in any
            // namespace, has the value "true", compared case-insensitively.
            var topics = root.Descendants()
                .Where(el => el.Attributes().Any(a =>
                    a.Name.LocalName.Equals("topic", StringComparison.OrdinalIgnoreCase) &&
                    a.Value.Equals("true", StringComparison.OrdinalIgnoreCase)));

            foreach (var topicEl in topics)
            {
                // Descendants include those of nested topic elements, so a deep MessageDescription
                // is yielded once for each topic ancestor.
                foreach (var md in topicEl.Descendants().Where(d => d.Name.LocalName == "MessageDescription"))
                {
                    yield return (md, topicEl);
                }
            }
        }

        /// <summary>
        /// The streamer, which owns the RTSP connection, is released before base disposal runs.
        /// </summary>
        protected override void OnDispose()
        {
            _metadataStreamer?.Dispose();
            base.OnDispose();
        }
    }
}
