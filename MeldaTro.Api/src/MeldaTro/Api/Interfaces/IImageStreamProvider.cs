using System;
using Google.Protobuf;
using PluginLoader;
using PluginLoader.Enums;

namespace MeldaTro.Api.Interfaces;

public interface IImageStreamProvider
{
    public Guid PluginId { get; }
    public Guid ModuleId { get; }

    /// <summary>
    /// Settings
    /// </summary>
    IBasePluginSettings PluginSettings { get; }

    Microsoft.Extensions.Logging.ILogger Logger { get; }

    /// <summary>
    /// Called by the plugins to let the station push an image.
    /// </summary>
    void PushImage(ByteString image, ImageCodecType codec, FrameType frameType, Guid streamId, DateTimeOffset imageTime);

    /// <summary>
    /// Called by the IImageStreamers, to implement custom forwarding and decoding from a video in their own custom way.
    ///  So some plugins may require some extra unique streaming mechanism (like RTSP stream which require you to call a custom method for getting the stream)
    /// </summary>
    /// <param name="tag">Tag name is used of the unique stream identifier</param>
    IStreamSettings GetStreamSettings(string tag);

    /// <summary>
    /// Tells the plugin loader, how well a video file could be synchonized with time coming from the device.
    /// The plugin is expected to do the image time corrections itself.
    /// The plugin loader will provide some hints to the user which then might re-configure a device (for instance OSD setting or NTP time information).
    /// </summary>
    /// <param name="state">The current detected synchronisation state.</param>
    void ReportSyncState(SyncState state);
}
