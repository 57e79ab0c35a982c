using System;
using System.Buffers;
using System.Collections.Generic;
using Alvezo.Codecs;
using Alvezo.Metadata;
using Group = Alvezo.Metadata.DataNode.Group;
using Alvezo.Metadata.MultiFormat;
using Alvezo.Metadata.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk.Exceptions;
using MeldaTro.Sdk.Metadata;

namespace MeldaTro.Sdk.Modules;

/// <summary>
/// Base class for metadata source modules.
/// </summary>
public abstract class MetadataModuleBase : PluginModuleBase, IMetadataModule, IMetadataChannel
{
    /// <summary>
    /// Null until LinkImageModule runs; while null, cyclic metadata and video frames are dropped
    /// without notice and event frames are only logged as a warning.
    /// </summary>
    private ObjectTrackerHandler? _trackerHandler;
    private IOnvifXmlMetadataConverter? _onvifXmlConverter;

    /// <summary>
    /// Gets the ONVIF XML metadata converter, if initialized via <see cref="InitializeOnvifXmlConverter"/>.
    /// </summary>
    protected IOnvifXmlMetadataConverter? OnvifXmlConverter => _onvifXmlConverter;

    /// <inheritdoc/>
    public override Type GetModuleInterfaceType()
    {
        return typeof(IMetadataModule);
    }

    /// <inheritdoc/>
    protected override void OnDispose()
    {
        // The handler is detached before disposal so a frame converted during shutdown is not
        // routed back into this module.
        if (_onvifXmlConverter != null)
        {
            _onvifXmlConverter.MetadataFrameConverted -= HandleOnvifXmlFrame;
            _onvifXmlConverter.Dispose();
            _onvifXmlConverter = null;
        }

        _trackerHandler?.Dispose();
    }

    /// <summary>
    /// Sends a raw metadata frame to the PluginHost (which will forwards it to AS and listeners).
    /// Can be called several times per second. The communication direction is MetadataModule -> PluginHost -> AS.
    /// </summary>
    /// <param name="isEvent">Set this to true if you want to send metadata for a certain event (alarm, client search, other non-cyclical notification).</param>
    /// <param name="frame">The metadata frame.</param>
    public void SendMetadataFrame(bool isEvent, Group frame)
    {
        // Event frames bypass the object tracker and go straight to the host; cyclic frames go
        // through the tracker, which pushes them later from its own loop.
        if (isEvent)
        {
            PushMetadataFrame(isEvent, frame);
        }
        else
        {
            // The returned task is not awaited, so this call returns before the tracker has taken
            // the frame, and a failure inside the tracker does not reach the caller.
            _trackerHandler?.NotifyMetadataFrameAsync(frame);
        }
    }

    /// <summary>
    /// Converts an ONVIF XML metadata frame to Alvezo metadata format using the <see cref="IOnvifXmlMetadataConverter"/>
    /// injected via DI and forwards the result to the PluginHost / AUX Server. 
    /// </summary>
    /// <param name="onvifXml">The ONVIF XML metadata frame to convert.</param>
    public void SendMetadataFrame(string onvifXml)
    {
        // Creates a converter with an empty source-to-module map on first use if the subclass
        // never called InitializeOnvifXmlConverter.
        EnsureOnvifXmlConverter();
        // Throws NullReferenceException if the converter factory is not registered, because
        // initialization then only logs a warning and leaves the converter null.
        _onvifXmlConverter!.ConvertOnvifXml(onvifXml);
    }

    private void EnsureOnvifXmlConverter()
    {
        if (_onvifXmlConverter != null) return;

        InitializeOnvifXmlConverter(new Dictionary<string, Guid>());
    }

    /// <summary>
    /// Initializes the ONVIF XML metadata converter by resolving
    /// <see cref="IOnvifXmlMetadataConverterFactory"/> from the DI container and creating an instance.
    /// </summary>
    /// <param name="videoSourceToModuleId">
    /// Dictionary mapping video source tokens to plugin module IDs.
    /// </param>
    /// <param name="cameraIdentification">
    /// Camera identification string used for ContextId creation.
    /// </param>
    protected void InitializeOnvifXmlConverter(IReadOnlyDictionary<string, Guid> videoSourceToModuleId, string cameraIdentification = "unknown")
    {
        // Calling this again replaces the previous converter; the old one is unhooked and disposed
        // first so it cannot keep raising frames.
        if (_onvifXmlConverter != null)
        {
            _onvifXmlConverter.MetadataFrameConverted -= HandleOnvifXmlFrame;
            _onvifXmlConverter.Dispose();
        }

        var factory = Owner.Services.GetService<IOnvifXmlMetadataConverterFactory>();
        if (factory == null)
        {
            Logger.LogWarning("IOnvifXmlMetadataConverterFactory is not registered. ONVIF XML metadata conversion is not available.");
            // The field is not cleared on this path, so after a re-initialization it still refers
            // to the converter that was just disposed.
            return;
        }

        _onvifXmlConverter = factory.Create(videoSourceToModuleId, Logger, cameraIdentification);
        _onvifXmlConverter.MetadataFrameConverted += HandleOnvifXmlFrame;
    }

    private void HandleOnvifXmlFrame(Group frame, bool isEvent)
    {
        SendMetadataFrame(isEvent, frame);
    }

    /// <summary>
    /// Sends a video frame to the PluginHost (which will forwards it to AS).
    /// Can be called several 100 times per second depending on the frame rate and image size.
    /// Before calling this method, video needs to be linked to the metadata module via PluginHost.LinkImageModule().
    /// The communication direction is MetadataModule -> PluginHost -> AS.
    /// </summary>
    /// <param name="timeStamp">The timestamp for the frame.</param>
    /// <param name="frame">The video frame data.</param>
    /// <param name="isKeyFrame">Denotes whether the given frame is a key frame (e.g. an I-Frame).</param>
    public void SendVideoFrame(DateTimeOffset timeStamp, ReadOnlyMemory<byte> frame, bool isKeyFrame)
    {
        _trackerHandler?.NotifyVideoFrame(timeStamp, frame, isKeyFrame);
    }

    /// <summary>
    /// Sends a parameter set (e.g. a sequence parameter set) to the PluginHost (which will forwards it to AS).
    /// The communication direction is MetadataModule -> PluginHost -> AS.
    /// </summary>
    /// <param name="frame">The parameter set data.</param>
    /// <param name="codec">The codec type of the data.</param>
    public void SendVideoParameters(byte[] frame, H26xCodec codec)
    {
        _trackerHandler?.NotifyVideoParameters(frame, codec);
    }

    private void PushMetadataFrame(bool isEvent, Group frame)
    {
        if (_trackerHandler == null)
        {
            Logger.LogWarning("Failed to push metadata frame. No image module is linked to the metadata module. PluginId = {plId} / ModuleId = {mId}",
                Owner.InstanceId, ModuleId);
            return;
        }

        // Stamps the linked image module id into source.video so the frame is tied to that video
        // stream, overwriting any value already there.
        frame
            .Modify()
            .GetGroup(Alvezo.Metadata.Constants.NodeNames.source.NodeName)
            .Set(Alvezo.Metadata.Constants.NodeNames.video.NodeName, _trackerHandler.ImageModuleId);

        Logger.LogTrace("Metadata frame will be sent. ImageModuleId = {imgModule}", _trackerHandler.ImageModuleId);

        var fmt = MultiFormatIo.Instance;
        // 512 bytes is only the starting capacity; the buffer grows as the frame is written.
        var writer = new ArrayBufferWriter<byte>(512);
        fmt.WriteNode(frame, writer);
        // WrittenSpan covers only the bytes actually written, not the whole buffer.
        Owner.SendMetadataFrameAsync(isEvent, ModuleId, writer.WrittenSpan);
    }

    /// <summary>
    /// Associates this metadata module with a video module by linking the metadata module and the video module’s IDs.
    /// This allows metadata frames to be correlated with video frames in the system.
    /// </summary>
    /// <param name="imageModuleId">The ID of the image module to be linked.</param>
    public void LinkImageModule(Guid imageModuleId)
    {
        // Only the first link counts; later calls leave the tracker and its image module id
        // unchanged and only log a warning.
        if (_trackerHandler == null)
        {
            // Falls back to a default tracker configuration when the image module has no channel
            // settings.
            var cfg = PluginSettings.GetChannelSettings(imageModuleId)?.ObjectTrackerConfig ?? new ObjectTrackerConfig();

            _trackerHandler = new ObjectTrackerHandler(
                cfg,
                imageModuleId,
                frame => PushMetadataFrame(false, frame),
                Owner.Services.GetRequiredService<ILoggerFactory>()
            );
            Logger.LogInformation("Image module {imgModule} linked to metadata module {metadataModule}", imageModuleId, ModuleId);
        }
        else
            Logger.LogWarning("A new image module {newImgMod} has been linked with metadata module {metaMod}. Metadata frames will still be assigned to currently linked image module {curImgMod}",
                imageModuleId, ModuleId, _trackerHandler.ImageModuleId);
    }
}
