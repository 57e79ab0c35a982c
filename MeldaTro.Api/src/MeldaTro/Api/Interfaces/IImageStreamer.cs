using System;
using Google.Protobuf;
using PluginLoader;
using PluginLoader.Enums;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Custom created image streamers can useed to custom forward some video streams from within the plugin by an extra process
/// Its purpose is to only forward a single stream of a remote device (that might send multiple streams)
/// </summary>
public interface IImageStreamer
{
    /// <summary>
    /// The ID of the streamer
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets called when image start should be started and pushImage called
    /// </summary>
    void StartStream();

    /// <summary>
    /// Gets called when image stream should be stopped
    /// </summary>
    void StopStream();

    /// <summary>
    /// Gets called for image information
    /// </summary>
    public PluginLoader.ImageStreamInfo GetStreamInfo();

    /// <summary>
    /// Called by the ImageModuleRouter to handle a single StreamTask
    /// </summary>
    /// <param name="streamTask">Meta information about resolution and framerate</param>
    /// <param name="requestedResolution">what imagequality should be decoded (not streamed)</param>
    void HandleStreamTask(StreamTask streamTask, ImageResolution requestedResolution);

    /// <summary>
    /// Called when resolution has changed. Image streamer might needs to restart the stream
    /// It will be called right before calling @StartStream. So no need to call this function from within.
    /// </summary>
    void UpdateImageResolution(ImageResolution resolution);
}
