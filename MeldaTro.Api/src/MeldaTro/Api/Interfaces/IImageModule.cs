using PluginLoader;
using PluginLoader.Modules;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Interface for the imagemodule.
/// </summary>
public interface IImageModule : IBaseModule, IImageStreamProvider
{
    /// <summary>
    /// This method is called by the station, when a players wants a live stream to be started
    /// Plugins are responsible to start their image stream
    /// On stream images, expectation is that the following base method gets called:
    /// 
    /// public PluginCommandReturnValue PushImage(ByteString data, ImageCodecType codec, FrameType frame, Guid channel, DateTimeOffset timestamp)
    /// </summary>
    /// <param name="startImageStreamParams">StartImageStreamParams received from station</param>
    /// <returns>PluginCommandReturnValue containing information about success of stream start</returns>
    PluginCommandReturnValue StartStream(StartImageStreamParams startImageStreamParams);

    /// <summary>
    /// This method is called by the station, when a players wants a live stream to be stopped
    /// </summary>
    /// <param name="stopImageStreamParams">StopImageStreamParams received from station</param>
    /// <returns>PluginCommandReturnValue containing information about success of stream stop</returns>
    PluginCommandReturnValue StopStream(StopImageStreamParams stopImageStreamParams);

    /// <summary>
    /// Lists the image streams the device offers.
    /// </summary>
    PluginCommandReturnValue ListImageStreams(ListImageStreamsParams listImageStreamsParams);

    /// <summary>
    /// Called by the <see cref="PluginLoader.ImageModuleRouter"/> handling exactly one <see cref="PluginLoader.StreamTask"/> .
    /// Typical implementations would contain code to adjust streaming resolution or to stop again (stream can be finished).
    /// The signature <params>ImageModuleTaskParams</params> has been designed in the way that the future auto startstop feature is anticipated.
    /// </summary>
    /// <param name="handleStreamTaskParams">Contains the <see cref="PluginLoader.StreamTask"/></param>
    /// <returns><see cref="PluginCommandReturnValue"/> with success, error codes and error text.
    /// May return <see cref="PluginLoader.PluginCommandReturnValue.Success"/>.
    /// May return <see cref="PluginErrorCode.InvalidOperation"/> without <see cref="PluginLoader.PluginErrorMessage">PluginErrorMessage</see>.
    /// may return <see cref="PluginErrorCode.NotPossible"/> with <see cref="PluginLoader.PluginErrorMessage.Code"> PluginErrorMessage.Code</see>:
    /// <list type="bullet">
    /// <item><see cref="PluginErrorMessage.Flags.FlagRedundandCommand"/>: The device has its stream already in the requested resolution.</item>
    /// <item><see cref="PluginErrorMessage.Flags.FlagCanNotProvideLiveStream"/>: The gracefull stop sequnce is running.</item>
    /// <item><see cref="PluginErrorMessage.Flags.FlagError"/>:  Point of last resort, if all else does not fit.</item>
    /// </list>
    /// </returns>
    PluginCommandReturnValue HandleStreamTask(HandleStreamTaskParams handleStreamTaskParams);
}
