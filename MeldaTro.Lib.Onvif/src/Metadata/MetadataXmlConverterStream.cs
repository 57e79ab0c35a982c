/*
 * Turns a continuous byte stream of XML metadata into converted Group frames and hands each one to
 * MetadataFrameConverted subscribers. Callers write bytes into Writer, and Run starts a
 * long-running loop that reads each top-level element out of the pipe. Each depth-1 child of that
 * element goes through the template Converter with a fresh set of variables. Analytics frames
 * store their objects in the shared AnalyticsCache. Event frames take the cached object data and
 * are held back when the EventStateCache reports their key/value state. Dispose completes the
 * writer so the blocked reader ends, then waits up to five seconds for the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Xml;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using MeldaTro.Lib.Onvif.Metadata.ContextVariables;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Lib.Onvif.Metadata.ValueConverters;
using MeldaTro.Metadata;
using static MeldaTro.Metadata.DataNode;

namespace MeldaTro.Lib.Onvif.Metadata;

public class MetadataXmlConverterStream : IOnvifVideoSourceMap, IDisposable
{
    /// <summary>
    /// Links Writer, which callers fill, to the XmlReader below; whatever is written there becomes
    /// readable by RunInternal.
    /// </summary>
    private readonly Pipe _pipe;
    /// <summary>
    /// Configured for fragments, so top-level elements can follow one another in the stream without
    /// a single enclosing root.
    /// </summary>
    private readonly XmlReader _reader;
    private readonly Converter _converter;
    /// <summary>
    /// Shares its name table with _reader, and the same manager goes to the converter, so the
    /// prefixes loaded from DefaultNamespaces.yml resolve in parsing and in topic handling alike.
    /// </summary>
    private readonly XmlNamespaceManager _namespaceManager;
    /// <summary>
    /// Also handed to the converter as the "OnvifObjectIdMap" variable; analytics frames write
    /// objects into it and MergeObjectData reads them back for events.
    /// </summary>
    private readonly AnalyticsCache _cache;
    private readonly IReadOnlyDictionary<string, Guid> _videoSourceToModuleId;
    private readonly IStringNormalizer _stringNormalizer;
    private readonly ILogger _logger;
    /// <summary>
    /// Converters append to its current key while an element converts, and UnpackMetadata clears
    /// that state after each element.
    /// </summary>
    private readonly EventStateCache _eventStateCache;
    private readonly CancellationTokenSource _cancelRunTask = new CancellationTokenSource();
    /// <summary>
    /// Set once by Run; Dispose waits on it before releasing the reader.
    /// </summary>
    private Task? _runTask;
    private bool _disposed;

    /// <summary>
    /// The second argument is false for analytics frames and true for event frames.
    /// </summary>
    public event Action<Group, bool>? MetadataFrameConverted;

    public MetadataXmlConverterStream(
        string templatesPath,
        AnalyticsCache cache,
        IReadOnlyDictionary<string, Guid> videoSourceToModuleId,
        IStringNormalizer stringNormalizer,
        ILogger logger)
    {
        _logger = logger;
        _cache = cache;
        _videoSourceToModuleId = videoSourceToModuleId;
        _stringNormalizer = stringNormalizer;
        _converter = CreateConverter(new PhysicalFileProvider(templatesPath), logger);
        var nameTable = new NameTable();
        _namespaceManager = new XmlNamespaceManager(nameTable);
        // Namespaces go into the same manager that the parser context below is built on.
        SetDefaultNamespaces(templatesPath, _namespaceManager);
        _pipe = new Pipe();
        _reader = XmlReader.Create(
            _pipe.Reader.AsStream(),
            new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreComments = true,
                IgnoreWhitespace = true,
                NameTable = nameTable,
                Async = true,
            },
            new XmlParserContext(nameTable, _namespaceManager, null, XmlSpace.None, System.Text.Encoding.UTF8)
        );
        _eventStateCache = new EventStateCache(TimeSpan.FromSeconds(5));
    }

    /// <summary>
    /// Each line is trimmed and split on ": "; a line like "px: ns" maps prefix px to ns, and any
    /// line that does not give exactly two parts is ignored. A missing file only logs an error, so
    /// unprefixed names still work but prefixed topics will not resolve.
    /// </summary>
    private void SetDefaultNamespaces(string templatesPath, XmlNamespaceManager mng)
    {
        var namespaces = Path.Combine(templatesPath, "DefaultNamespaces.yml");
        if (!File.Exists(namespaces))
        {
            _logger.LogError("Unable to find file 'DefaultNamespaces.yml' at location {path}", namespaces);
            return;
        }

        foreach (var line in File.ReadLines(namespaces))
        {
            var parts = line.Trim().Split(": ");
            if (parts.Length == 2)
            {
                mng.AddNamespace(parts[0], parts[1]);
            }
        }
    }

    public PipeWriter Writer => _pipe.Writer;

    /// <summary>
    /// The ??= makes later calls return the first task rather than start a second reader loop, and
    /// LongRunning gives the blocking synchronous reads their own thread.
    /// </summary>
    public Task Run() => _runTask ??=
        Task.Factory.StartNew(() => RunInternal(_cancelRunTask.Token), TaskCreationOptions.LongRunning);

    public static Converter CreateConverter(IFileProvider templatesFileProvider, ILogger logger)
    {
        var parser = new TemplateParser(templatesFileProvider, logger);
        return parser.ParseConverter("VideoAnalytics.xml", "Event.xml");
    }

    /// <summary>
    /// Built anew for every converted element, so variables set while converting one element do not
    /// carry into the next; only _cache and this stream are shared across elements.
    /// </summary>
    public Dictionary<string, object?> CreateVariables() =>
        new()
        {
            ["Transform"] = new TransformContextVariable(),
            ["OnvifTopic"] = new OnvifTopicVariable(),
            ["OnvifObjectIdMap"] = _cache,
            ["OnvifVideoSourceMap"] = this,
        };

    /// <summary>
    /// The reads block until data or the end of the pipe arrives; once Writer is completed,
    /// ReadToNextElementAtDepth returns false and the loop exits. The _disposed checks between the
    /// blocking steps stop work as soon as Dispose has started.
    /// </summary>
    private void RunInternal(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            if (_disposed) break;
            if (_reader.ReadToNextElementAtDepth(0) == false) return;
            if (_disposed) break;
            // The subtree reader is confined to this top-level element, so conversion cannot read
            // into the next one.
            var xml = _reader.ReadSubtree();
            if (_disposed) break;
            ConvertMetadataStream(xml);
        }
    }

    /// <summary>
    /// Converts each element at depth 1 of the given reader into one frame and unpacks it; callers
    /// may pass an XmlReader directly without using the pipe.
    /// </summary>
    public void ConvertMetadataStream(XmlReader metadataStream)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        while (!metadataStream.EOF && metadataStream.ReadToNextElementAtDepth(1))
        {
            var variables = CreateVariables();
            var frame = _converter.ConvertElement(
                metadataStream, _namespaceManager, variables, _stringNormalizer, _eventStateCache
            );
            UnpackMetadata(frame);
        }
    }

    /// <summary>
    /// Analytics are handled before events so that objects reported in this element are already
    /// cached when its events look them up. The event-state key/value is cleared at the end so the
    /// next element starts empty.
    /// </summary>
    private void UnpackMetadata(Group combined)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        if (combined.TryGet("analytics", out List analytics))
        {
            foreach (DataNode node in analytics.Elements)
            {
                if (node is Group frame)
                {
                    CacheObjects(frame);
                    MetadataFrameConverted?.Invoke(frame, false);
                }
            }
        }

        if (combined.TryGet("events", out List events))
        {
            foreach (DataNode node in events.Elements)
            {
                if (node is Group frame)
                {
                    MergeObjectData(frame);
                    if (!CheckForEventRedundancy(frame))
                    {
                        MetadataFrameConverted?.Invoke(frame, true);
                    }
                }
            }
        }

        _eventStateCache.ClearCurrentKeyValue();
    }

    /// <summary>
    /// The __eventState entry is removed as soon as it is found, before key and value are checked,
    /// so it never reaches subscribers. The result is true only when both key and value are
    /// non-blank and CacheKeyValue returns true.
    /// </summary>
    private bool CheckForEventRedundancy(Group frame)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        if (!frame.TryGet("__eventState", out Group eventState)) return false;
        frame.Modify().Remove("__eventState");
        if (!eventState.TryGet("key", out DataNode.String key) || string.IsNullOrWhiteSpace(key.Value) ||
            !eventState.TryGet("value", out DataNode.String value) || string.IsNullOrWhiteSpace(value.Value)) return false;
        return _eventStateCache.CacheKeyValue(key.Value, value.Value);
    }

    /// <summary>
    /// Only entries shaped objects[i].object.id with a Uuid id are cached; the whole entry is
    /// stored under that id.
    /// </summary>
    private void CacheObjects(Group frame)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        if (!frame.TryGet("objects", out List objects)) return;
        foreach (DataNode node in objects.Elements)
        {
            if (node is Group objectFrame &&
                objectFrame.TryGet("object", out Group objectData) &&
                objectData.TryGet("id", out Uuid id))
            {
                _cache.UpdateObject(id.Value, objectFrame);
            }
        }
    }

    /// <summary>
    /// Does nothing when the frame has no object.id or the id is not cached; otherwise the cached
    /// object group is merged into the event frame.
    /// </summary>
    private void MergeObjectData(Group frame)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        if (!frame.TryGet("object", out Group objRef)) return;
        if (!objRef.TryGet("id", out Uuid id)) return;
        if (!_cache.TryGetObjectData(id.Value, out Group objectData)) return;
        frame.Modify().Merge(objectData);
    }

    /// <summary>
    /// Video source tokens not in the map give Guid.Empty.
    /// </summary>
    public Guid GetVideoSourceModuleId(string onvifVideoSource)
    {
        if (_disposed) throw new ObjectDisposedException(nameof(MetadataXmlConverterStream));
        return _videoSourceToModuleId.TryGetValue(onvifVideoSource, out var moduleId) ? moduleId : Guid.Empty;
    }

    public void Dispose()
    {
        // A second call returns here even if the first one threw on timeout.
        if (_disposed) return;
        GC.SuppressFinalize(this);
        _disposed = true;
        // Cancelling alone cannot wake a read blocked inside XmlReader, because the token is only
        // checked between elements; completing the writer below is what ends the read.
        try { _cancelRunTask.Cancel(); } catch { /**/ }
        try
        {
            Writer.Complete();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error completing writer");
        }

        if (_runTask != null)
        {
            var delay = Task.Delay(TimeSpan.FromSeconds(5));
            // Blocks the calling thread; on timeout the exception leaves _reader and
            // _eventStateCache undisposed.
            var res = Task.WhenAny(_runTask, delay).GetAwaiter().GetResult();
            if (res != _runTask)
            {
                var msg = "Run task did not complete in time";
                _logger.LogError(msg);
                throw new TimeoutException(msg);
            }
        }
        
        _reader.Dispose();
        _eventStateCache.Dispose();
    }
}
