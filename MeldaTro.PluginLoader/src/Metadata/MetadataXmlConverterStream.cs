/*
 * Parses a continuous ONVIF metadata XML fragment written into a pipe on a long-running background
 * task, turning each child element of a stream root into a DataNode.Group through a
 * template-driven Converter. Analytics frames store their objects in the AnalyticsCache by id and
 * are raised through MetadataFrameConverted with false. Event frames are first merged with cached
 * object data, then filtered through the EventStateCache, and raised with true. ConvertOnvifXml
 * runs the same path synchronously for a complete string. Run must be called before the pipe is
 * consumed, and Dispose cancels, completes the writer and waits briefly before releasing the
 * reader and caches.
 */
using System.IO.Pipelines;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Metadata.ContextVariables;
using MeldaTro.PluginLoader.Metadata.ConverterEngine;
using MeldaTro.PluginLoader.Metadata.ValueConverters;
using Alvezo.Metadata;
using static Alvezo.Metadata.DataNode;
using TimeSpan = System.TimeSpan;
using System.Text;
using static Alvezo.Metadata.Constants.NodeNames;


namespace MeldaTro.PluginLoader.Metadata;

public class MetadataXmlConverterStream : IOnvifXmlMetadataConverter, IDisposable, IOnvifVideoSourceMap
{
    /// <summary>
    /// Handlers run on whichever thread performs the conversion: the background task for pipe
    /// input, the caller for ConvertOnvifXml. The flag is false for analytics frames and true for
    /// event frames.
    /// </summary>
    public event Action<Group, bool>? MetadataFrameConverted;
    /// <summary>
    /// ToList builds a new copy of the converter's keyed template keys on every access.
    /// </summary>
    public List<string> TopicKeys => _converter.KeyedTemplateKeys.ToList();

    private readonly Pipe _pipe;
    /// <summary>
    /// Reads from the pipe reader as a blocking stream, so each Read waits until bytes arrive or
    /// the writer completes.
    /// </summary>
    private readonly XmlReader _metadataPipeReader;
    private readonly Converter _converter;
    private readonly XmlNamespaceManager _namespaceManager;
    private readonly AnalyticsCache _cache;
    private readonly IReadOnlyDictionary<string, Guid> _videoSourceToModuleId;
    private readonly IStringNormalizer _stringNormalizer;
    private readonly ILogger _logger;
    /// <summary>
    /// Per-element event state; its current key values are cleared after each fully processed
    /// stream element.
    /// </summary>
    private readonly EventStateCache _eventStateCache;
    /// <summary>
    /// Created in Run by linking _cancelRunTask with the caller's token, and cancelled and disposed
    /// in Dispose.
    /// </summary>
    private CancellationTokenSource? _linkedCancellationSource;
    private readonly CancellationTokenSource _cancelRunTask = new CancellationTokenSource();
    private Task? _runTask;

    /// <summary>
    /// Set once by Dispose and checked by the loop and every conversion entry point, which throw
    /// ObjectDisposedException after disposal.
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// Built once and passed to every ConvertElement call, so all frames share the same context
    /// variable instances.
    /// </summary>
    private readonly Dictionary<string, object> _cachedVariables;
    private readonly XmlReaderSettings _xmlReaderSettings;
    private readonly string _cameraIdentification;

    /// <summary>
    /// _logger must be assigned before SetDefaultNamespaces, which logs when the namespaces file is
    /// missing.
    /// </summary>
    public MetadataXmlConverterStream(string templatesPath, AnalyticsCache cache,
        IReadOnlyDictionary<string, Guid> videoSourceToModuleId,
        IStringNormalizer stringNormalizer, ILogger logger, string cameraIdentification = "unknown")
    {
        _cache = cache;
        _videoSourceToModuleId = videoSourceToModuleId;
        _stringNormalizer = stringNormalizer;
        _logger = logger;
        _cameraIdentification = cameraIdentification;
        _converter = CreateConverter(new PhysicalFileProvider(templatesPath), logger);
        // One NameTable is shared by the pipe reader, the ConvertOnvifXml readers and the
        // namespace manager, so names are atomized to the same string instances everywhere.
        var nameTable = new NameTable();
        PreloadNameTable(nameTable);
        _namespaceManager = new XmlNamespaceManager(nameTable);
        SetDefaultNamespaces(templatesPath, _namespaceManager);
        // Fragment conformance lets the pipe carry several top-level elements in a row; CloseInput
        // false leaves the pipe stream to be completed separately.
        _xmlReaderSettings = new XmlReaderSettings
        {
            ConformanceLevel = ConformanceLevel.Fragment,
            IgnoreComments = true,
            IgnoreWhitespace = true,
            IgnoreProcessingInstructions = true,
            CheckCharacters = false,
            CloseInput = false,
            NameTable = nameTable,
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            Async = true,
        };
        // Reduce retained memory: cap buffers vs more aggressive pause/resume
        PipeOptions pipeOptions = new(
            pool: null,
            readerScheduler: null,
            writerScheduler: null,
            pauseWriterThreshold: 1 * 1024 * 1024, // 1MB
            resumeWriterThreshold: 512 * 1024, // 512KB
            minimumSegmentSize: 65536, // 64KB segments
            useSynchronizationContext: true);
        // With these thresholds a writer's FlushAsync pauses once 1 MB is unread and resumes after
        // the parser drains it below 512 KB.
        _pipe = new Pipe(pipeOptions);
        _metadataPipeReader = XmlReader.Create(_pipe.Reader.AsStream(), _xmlReaderSettings, new XmlParserContext(nameTable, _namespaceManager, null, XmlSpace.None, Encoding.UTF8));
        _eventStateCache = new EventStateCache(TimeSpan.FromSeconds(5));
        _cachedVariables = CreateVariables();
        _logger.LogInformation("Using legacy XmlReader-based ONVIF metadata parser");
    }

    /// <summary>
    /// Adds both the prefixed and unprefixed forms of common ONVIF names; adding a name that
    /// already exists returns the stored instance.
    /// </summary>
    private static void PreloadNameTable(NameTable nameTable)
    {
        string[] names =
        {
            "tt:MetadataStream", "tt:VideoAnalytics", "tt:Event", "tt:Frame", "tt:Object", "tt:Appearance", "tt:Shape", "tt:BoundingBox",
            "tt:Class", "tt:ClassCandidate", "tt:Type", "tt:VehicleInfo", "tt:Behaviour", "tt:Transformation", "tt:Translate", "tt:Scale", "tt:CenterOfGravity",
            "MetadataStream", "VideoAnalytics", "Event", "Frame", "Object", "Appearance", "Shape", "BoundingBox",
            "Class", "ClassCandidate", "Type", "VehicleInfo", "Behaviour", "Transformation", "Translate", "Scale", "CenterOfGravity",
            "UtcTime", "ObjectId", "left", "top", "right", "bottom", "x", "y", "Likelihood", "ObjectDirection"
        };

        foreach (var name in names)
        {
            nameTable.Add(name);
        }
    }

    /// <summary>
    /// Each line is expected as "prefix: uri" and split on colon-space. A line such as "tt:
    /// &lt;uri&gt;" maps prefix tt, while lines yielding other than two parts are skipped,
    /// including a URI that itself contains colon-space. A missing file is logged and leaves the
    /// manager with only its built-in prefixes.
    /// </summary>
    private void SetDefaultNamespaces(string templatesPath, XmlNamespaceManager mng)
    {
        string path = Path.Combine(templatesPath, "DefaultNamespaces.yml");
        if (File.Exists(path) == false)
        {
            _logger.LogError("Unable to find file 'DefaultNamespaces.yml' at location {path}", path);
            return;
        }

        foreach (string line in File.ReadLines(path))
        {
            var parts = line.Trim().Split(": ", StringSplitOptions.None);
            if (parts.Length == 2)
            {
                mng.AddNamespace(parts[0], parts[1]);
            }
        }
    }

    /// <summary>
    /// Producers write raw metadata bytes here; it is completed by RunInternal on exit and by
    /// Dispose.
    /// </summary>
    public PipeWriter Writer => _pipe.Writer;

    public Task Run()
    {
        return Run(CancellationToken.None);
    }

    /// <summary>
    /// A second call returns the existing task and ignores the new token.
    /// </summary>
    public Task Run(CancellationToken externalCancellationToken)
    {
        if (_runTask is not null)
        {
            return _runTask;
        }

        // Create a linked cancellation source that combines internal and external cancellation
        _linkedCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(_cancelRunTask.Token, externalCancellationToken);

        // LongRunning gives the loop its own thread, because it blocks on synchronous reads from
        // the pipe.
        return _runTask ??= Task.Factory.StartNew(() => RunInternal(_linkedCancellationSource.Token), TaskCreationOptions.LongRunning);
    }

    /// <summary>
    /// Parses the VideoAnalytics.xml and Event.xml templates from the provider; parse failures
    /// surface from the constructor.
    /// </summary>
    public static Converter CreateConverter(IFileProvider templatesFileProvider, ILogger logger)
    {
        var parser = new TemplateParser(templatesFileProvider, logger);
        return parser.ParseConverter("VideoAnalytics.xml", "Event.xml");
    }

    /// <summary>
    /// Exposes the analytics cache as OnvifObjectIdMap and this instance as OnvifVideoSourceMap, so
    /// conversion can resolve object ids and module ids through them.
    /// </summary>
    public Dictionary<string, object> CreateVariables()
    {
        return new()
        {
            ["Transform"] = new TransformContextVariable(),
            ["OnvifTopic"] = new OnvifTopicVariable(),
            ["OnvifObjectIdMap"] = _cache,
            ["OnvifVideoSourceMap"] = this,
        };
    }

    /// <summary>
    /// Waits for a depth-0 element and hands the reader to ConvertMetadataStream. That call keeps
    /// reading depth-1 elements past later roots until the end of input, so in practice the loop
    /// body usually runs once. Reads use CancellationToken.None, so a blocked read ends only when
    /// the writer completes; Dispose relies on this.
    /// </summary>
    private void RunInternal(CancellationToken cancellationToken)
    {
        try
        {
            while (cancellationToken.IsCancellationRequested == false)
            {
                var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                if (_disposed)
                {
                    break;
                }

                _logger.LogTrace("XML [{CameraIdentification}]: Meta Data", _cameraIdentification);
                // Returns false at the end of the stream, on an XML error, or after 10000 nodes
                // without a depth-0 element, and each case ends the run.
                if (_metadataPipeReader.ReadToNextElementAtDepth(_logger, 0, _cameraIdentification, CancellationToken.None) == false)
                {
                    return;
                }

                // Check for disposal immediately after reading to avoid using disposed objects
                if (_disposed || cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Convert the metadata stream - this processes all frames
                ConvertMetadataStream(_metadataPipeReader, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Expected during shutdown - just return silently
        }
        catch (ObjectDisposedException)
        {
            // Expected during shutdown - just return silently  
        }
        catch (XmlException xmlEx)
        {
            // Log the actual XML parsing error for debugging
            _logger.LogError(xmlEx, "XML [{CameraIdentification}]: parsing error in metadata stream: {Message}", _cameraIdentification, xmlEx.Message);
        }
        catch (Exception ex)
        {
            // Any unexpected exception ends the task, and nothing restarts it.
            _logger.LogError(ex, "XML [{CameraIdentification}]: Unexpected error in metadata stream: {Message}", _cameraIdentification, ex.Message);
        }
        finally
        {
            try
            {
                // Completing the reader on every exit path unblocks producers that are waiting on
                // backpressure after parsing has stopped.
                _pipe.Reader.Complete();
                // Completing the writer here as well means producers that write or flush after
                // parsing stops see a completed pipe.
                Writer.Complete();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "XML [{CameraIdentification}]: Error completing writer in RunInternal", _cameraIdentification);
            }
        }
    }

    public void ConvertMetadataStream(XmlReader metadataStream)
    {
        ConvertMetadataStream(metadataStream, CancellationToken.None);
    }

    /// <summary>
    /// Converts a complete document synchronously on the calling thread, raising events before it
    /// returns. It uses the shared name table and namespace manager, so prefixes loaded from
    /// DefaultNamespaces.yml resolve the same way as on the pipe path.
    /// </summary>
    public void ConvertOnvifXml(string onvifXml)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        // Create a temporary XML reader for the ONVIF XML string
        var settings = new XmlReaderSettings
        {
            ConformanceLevel = ConformanceLevel.Fragment,
            IgnoreComments = true,
            IgnoreWhitespace = true,
            IgnoreProcessingInstructions = true,
            CheckCharacters = false,
            NameTable = _xmlReaderSettings.NameTable,
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
        };

        using var stringReader = new StringReader(onvifXml);
        var context = new XmlParserContext(_xmlReaderSettings.NameTable, _namespaceManager, null, XmlSpace.None, Encoding.UTF8);
        using var xmlReader = XmlReader.Create(stringReader, settings, context);

        // Position reader at the first element
        while (xmlReader.Read() && xmlReader.NodeType != XmlNodeType.Element)
        {
            // Skip until we find the root element
        }

        // Input with no element, such as an empty string or only comments, leaves the reader at
        // EOF, and nothing is converted.
        if (!xmlReader.EOF)
        {
            ConvertMetadataStream(xmlReader, CancellationToken.None);
        }
    }

    /// <summary>
    /// Each depth-1 element yields one Group, which is unpacked before the next element is read.
    /// ConvertElement has to move the reader off the element; otherwise the next search would
    /// return the same element at once. Cancellation is checked only between elements.
    /// </summary>
    public void ConvertMetadataStream(XmlReader metadataStream, CancellationToken cancellationToken)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        var vars = _cachedVariables;
        while (metadataStream.EOF == false && cancellationToken.IsCancellationRequested == false)
        {
            // Read to the next element at depth 1, which should be a frame
            if (metadataStream.ReadToNextElementAtDepth(_logger, 1, _cameraIdentification, CancellationToken.None) == false)
            {
                break;
            }

            // Convert the frame element to a DataNode.Group
            Group combined = _converter.ConvertElement(metadataStream, _namespaceManager, vars, _stringNormalizer, _eventStateCache);

            // Process the converted metadata
            UnpackMetadata(combined, cancellationToken);
        }
    }

    /// <summary>
    /// Analytics are processed before events so that objects from the same element are already
    /// cached when events look them up by id.
    /// </summary>
    private void UnpackMetadata(Group combined, CancellationToken cancellationToken)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return; // Exit when cancellation requested
        }

        if (combined.TryGet<List>("analytics", out var analytics))
        {
            foreach (var frame in analytics.Elements)
            {
                if (frame is Group frameGroup)
                {
                    CacheObjects(frameGroup, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    MetadataFrameConverted?.Invoke(frameGroup, false);
                }
            }
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return; // Exit when cancellation requested
        }

        if (combined.TryGet<List>("events", out var events))
        {
            foreach (var frame in events.Elements)
            {
                if (frame is Group frameGroup)
                {
                    MergeObjectData(frameGroup, cancellationToken);
                    // Redundant events are skipped silently and the loop continues; only
                    // cancellation stops it.
                    if (!cancellationToken.IsCancellationRequested && !CheckForEventRedundancy(frameGroup, cancellationToken))
                    {
                        MetadataFrameConverted?.Invoke(frameGroup, true);
                    }
                    else if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
        }

        // Clear the event state cache only if not interrupted
        if (!cancellationToken.IsCancellationRequested)
        {
            // Skipped on cancellation, so the state from an interrupted element is not cleared.
            _eventStateCache.ClearCurrentKeyValue();
        }
    }

    /// <summary>
    /// Returns true to suppress the event, including when cancelled. A frame without __eventState
    /// is never redundant. The entry is removed before handlers see the frame, even when its key or
    /// value is blank, and otherwise the cache's CacheKeyValue result decides.
    /// </summary>
    private bool CheckForEventRedundancy(Group frame, CancellationToken cancellationToken)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return true; // Skip processing if cancelled
        }

        if (frame.TryGet<Group>("__eventState", out var eventState) == false)
        {
            return false;
        }

        frame.Modify().Remove("__eventState");
        if (eventState.TryGet<DataNode.String>("key", out var key) && !string.IsNullOrWhiteSpace(key.Value) && eventState.TryGet<DataNode.String>("value", out var value) && !string.IsNullOrWhiteSpace(value.Value))
        {
            return _eventStateCache.CacheKeyValue(key.Value, value.Value);
        }

        return false;
    }

    /// <summary>
    /// Stores each element of the frame's objects list under the Uuid id of its object node;
    /// elements without that node or id are skipped.
    /// </summary>
    private void CacheObjects(Group frame, CancellationToken cancellationToken)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return; // Skip processing if cancelled
        }

        if (frame.TryGet<List>("objects", out var objects) == false)
        {
            return;
        }

        foreach (var element in objects.Elements)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                break;
            }

            if (element is Group obj && obj.TryGet<Group>(objectnode.NodeName, out var objectdata) && objectdata.TryGet<Uuid>(id.NodeName, out var idv))
            {
                _cache.UpdateObject(idv.Value, obj);
            }
        }
    }

    /// <summary>
    /// Merges the cached data of the object referenced by the event frame into the frame itself. An
    /// event without an object id, or with an id not yet cached, passes through unchanged.
    /// </summary>
    private void MergeObjectData(Group frame, CancellationToken cancellationToken)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        if (cancellationToken.IsCancellationRequested)
        {
            return; // Skip processing if cancelled
        }

        if (!frame.TryGet<Group>(objectnode.NodeName, out var obj))
        {
            return;
        }

        if (!obj.TryGet<Uuid>(id.NodeName, out var idv))
        {
            return;
        }

        if (!_cache.TryGetObjectData(idv.Value, out var objectdata))
        {
            return;
        }

        // Only merge if not cancelled
        if (!cancellationToken.IsCancellationRequested)
        {
            frame.Modify().Merge(objectdata);
        }
    }

    /// <summary>
    /// Unknown video sources map to Guid.Empty rather than throwing; lookup follows the
    /// dictionary's own key comparer.
    /// </summary>
    public Guid GetVideoSourceModuleId(string onvifVideoSource)
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        }

        if (_videoSourceToModuleId.TryGetValue(onvifVideoSource, out var moduleId))
        {
            return moduleId;
        }

        return Guid.Empty;
    }

    /// <summary>
    /// The flag is set first so the loop and conversion methods stop. Completing the writer then
    /// lets a blocked XML read reach end of stream, and only after the wait are the reader and
    /// caches disposed.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        GC.SuppressFinalize(this);
        _disposed = true;

        try
        {
            _cancelRunTask.Cancel();
        }
        catch
        {
            /* ignore */
        }

        try
        {
            _linkedCancellationSource?.Cancel();
        }
        catch
        {
            /* ignore */
        }

        try
        {
            Writer.Complete();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CONV[{CameraIdentification}]: Error completing writer", _cameraIdentification);
        }

        // Wait for the processing task to complete, but with a timeout
        if (_runTask is not null)
        {
            var timeoutTask = Task.Delay(1000);
            // Blocks the disposing thread for up to 1000 ms; a timeout is only logged, and
            // disposal continues.
            var completedTask = Task.WhenAny(_runTask, timeoutTask).GetAwaiter().GetResult();
            if (ReferenceEquals(completedTask, _runTask) == false)
            {
                var msg = "Run task did not complete in time";
                _logger.LogError(msg);
            }
        }

        try
        {
            _linkedCancellationSource?.Dispose();
        }
        catch
        {
            /* ignore */
        }

        try
        {
            _cancelRunTask.Dispose();
        }
        catch
        {
            /* ignore */
        }

        _metadataPipeReader.Dispose();
        _eventStateCache.Dispose();
    }
}

public static class MetadataXmlConverterStreamExtensions
{
    /// <summary>
    /// Uses the constructor's default camera identification "unknown".
    /// </summary>
    public static MetadataXmlConverterStream Create(string templatesPath, AnalyticsCache cache,
        IReadOnlyDictionary<string, Guid> videoSourceToModuleId,
        IStringNormalizer stringNormalizer, ILogger logger)
    {
        return new MetadataXmlConverterStream(templatesPath, cache, videoSourceToModuleId, stringNormalizer, logger);
    }
}
