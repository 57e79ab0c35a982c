/*
 * Joins incoming images with metadata frames per module before forwarding them to the core API.
 * Each module gets its own MetaDataAppender, created on the module's first image with delays taken
 * from MetadataAppenderOptions. Images and metadata are pushed into it, and whatever images it
 * releases for a stream are converted to PushImageCommand and sent in order. Option changes are
 * copied into existing appenders, and a plugin's appenders are removed and disposed when the
 * plugin is removed.
 */
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Options;
using MeldaTro.Gateway;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Group = Alvezo.Metadata.DataNode.Group;
using Guid = System.Guid;

namespace MeldaTro.Gateway.Service;

/// <summary>
/// Bound from the configuration section named by SectionName; both values are milliseconds and
/// become TimeSpans when given to an appender, so the default 500 becomes half a second.
/// </summary>
public class MetadataAppenderOptions
{
    public const string SectionName = "MetadataAppender";
    /// <summary>
    /// Maximum delay in milliseconds while image waits for metadata.
    /// </summary>
    public uint MaxImageDelayMs { get; set; } = 500;

    /// <summary>
    /// Maximum time in milliseconds to cache unused metadata.
    /// </summary>
    public uint MaxMetadataCacheTimeMs { get; set; } = 500;
}

public class ImageMetadataAppenderService
{
    private readonly IPluginToModuleMap _pluginToModule;
    private readonly IGCoreApi _selrolix;
    private readonly IOptionsMonitor<MetadataAppenderOptions> _options;
    private readonly ConcurrentDictionary<Guid, MetaDataAppender> _metaAppenderList = new();

    public ImageMetadataAppenderService(IPluginToModuleMap pluginToModule, IOptionsMonitor<MetadataAppenderOptions> options, IGCoreApi selrolix)
    {
        _pluginToModule = pluginToModule;
        _options = options;
        _selrolix = selrolix;
        _pluginToModule.OnPluginRemoved += OnPluginRemoved;
        _options.OnChange(OnOptionsChanged);
    }

    private void OnOptionsChanged(MetadataAppenderOptions options, string? name)
    {
        foreach (var (moduleId, metaAppender) in _metaAppenderList)
        {
            // Only appenders that already exist are updated here; ones created later read
            // CurrentValue when they are made.
            metaAppender.MaxImageRetentionTime = TimeSpan.FromMilliseconds(options.MaxImageDelayMs);
            metaAppender.MetadataTtl = TimeSpan.FromMilliseconds(options.MaxMetadataCacheTimeMs);
        }
    }

    public async Task NotifyImage(PluginLoader.Modules.NewImageCommandParams image, Guid pluginId, Guid moduleId)
    {
        var streamId = image.StreamId.GetValue();

        // Get/create appender for module
        var metaAppender = _metaAppenderList.GetOrAdd(moduleId, _ => new MetaDataAppender(TimeSpan.FromMilliseconds(_options.CurrentValue.MaxImageDelayMs), TimeSpan.FromMilliseconds(_options.CurrentValue.MaxMetadataCacheTimeMs)));

        // Push image with metadata
        metaAppender.PushImage(streamId, new(image.PicDateTime.ToDateTimeOffset(), image, pluginId));
        // PumpImages is lazy, so each command is awaited before the next is built, and images for
        // the stream are sent one at a time in the order PopImage yields them.
        foreach (var cimg in PumpImages(metaAppender, pluginId, streamId))
        {
            await _selrolix.PushImageAsync(cimg);
        }
    }

    private static IEnumerable<PushImageCommand> PumpImages(MetaDataAppender appender, Guid pluginId, Guid streamId)
    {
        foreach (var cimg in appender.PopImage(streamId))
        {
            // Codecs other than Jpeg, Mpeg4 and H264 map to Invalid; UtcTime is the receive time
            // as Unix milliseconds, falling back to the current time when ReceiveTimeUtc is null.
            yield return new PushImageCommand
            {
                PluginId = pluginId,
                Codec = cimg.Image.Codec switch
                {
                    PluginLoader.Enums.ImageCodecType.Jpeg => CodecType.Jpeg,
                    PluginLoader.Enums.ImageCodecType.Mpeg4 => CodecType.Mpeg4,
                    PluginLoader.Enums.ImageCodecType.H264 => CodecType.H264,
                    _ => CodecType.Invalid,
                },
                StreamId = (Guid)cimg.Image.StreamId,
                Image = cimg.Image.Image,
                UtcTime = (ulong)(
                    (cimg.Image.ReceiveTimeUtc == null
                        ? DateTimeOffset.UtcNow
                        : cimg.Image.ReceiveTimeUtc.ToDateTimeOffset()).ToUnixTimeMilliseconds()
                    ),
                FrameType = (FrameType)cimg.Image.FrameType
            };
        }
    }

    public void NotifyMetaData(Guid moduleId, Group frame)
    {
        // Metadata for a module with no appender yet, one that has not sent an image, is dropped.
        if (_metaAppenderList.TryGetValue(moduleId, out var metaAppender))
        {
            // Push metadata to appender - it will handle matching and publishing
            metaAppender.PushMetaData(frame);
        }
    }

    private void OnPluginRemoved(Guid pluginId, Guid[] moduleIds)
    {
        foreach (var moduleId in moduleIds)
        {
            // A later image for the same module id creates a fresh appender.
            if (_metaAppenderList.TryRemove(moduleId, out var metaAppender))
            {
                metaAppender.Dispose();
            }
        }
    }
}
