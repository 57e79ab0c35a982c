/*
 * Feeds one image module's metadata and video into an object tracker and sends the tracks it
 * produces back out. Video frames and parameter sets go into a VideoHistory shared with the
 * tracker. Metadata frames go to the tracker itself. The constructor starts the tracker and a
 * background loop that reads tracks from the tracker's channel. The loop passes each track to the
 * supplied delegate, which MetadataModuleBase wires to PushMetadataFrame. Dispose cancels the loop
 * and stops the tracker.
 */
using Alvezo.Codecs;
using Group = Alvezo.Metadata.DataNode.Group;
using Alvezo.Metadata.Utilities;
using Microsoft.Extensions.Logging;

namespace MeldaTro.Sdk.Metadata;

public class ObjectTrackerHandler : IDisposable
{
    /// <summary>
    /// Shared by the loop and Dispose; cancelling it ends the channel read and the outer while
    /// loop.
    /// </summary>
    private readonly CancellationTokenSource _cts = new();
    private readonly RemotePluginMetaDataTracker _objectTracker;
    private readonly VideoHistory _videoHistory;
    private readonly Action<Group> _pushFrameDel;
    private readonly ILogger _logger;
    private bool _disposed;

    public Guid ImageModuleId { get; }

    public ObjectTrackerHandler(ObjectTrackerConfig config, Guid imageModuleId, Action<Group> pushFrameDel, ILoggerFactory loggerFactory)
    {
        _videoHistory = new VideoHistory(1);
        _objectTracker = new RemotePluginMetaDataTracker(config, _videoHistory, loggerFactory, false);
        _pushFrameDel = pushFrameDel;
        _logger = loggerFactory.CreateLogger<ObjectTrackerHandler>();
        ImageModuleId = imageModuleId;

        _objectTracker.Start();
        // The returned task is not stored; errors inside the loop are only logged.
        Task.Factory.StartNew(SendTracksLoop, TaskCreationOptions.LongRunning);
    }

    public async Task NotifyMetadataFrameAsync(Group frame)
    {
        await _objectTracker.NotifyObjectAsync(frame);
    }

    public void NotifyVideoFrame(DateTimeOffset timeStamp, ReadOnlyMemory<byte> frame, bool isKeyFrame)
    {
        _videoHistory.AddFrame(timeStamp, frame, isKeyFrame);
    }

    public void NotifyVideoParameters(byte[] frame, H26xCodec codec)
    {
        _videoHistory.PushParametersSet(frame, codec);
    }

    private async Task SendTracksLoop()
    {
        // The outer loop resumes reading after a non-cancellation error. If the delegate throws,
        // the error is logged and reading starts again. After cancellation, the exception is
        // logged once and the condition ends the loop.
        while (!_cts.IsCancellationRequested)
        {
            try
            {
                await foreach (var trk in _objectTracker.TracksToSendChannel.Reader.ReadAllAsync(_cts.Token))
                {
                    // Stops between items if cancellation arrives while an item is being read.
                    if (_cts.IsCancellationRequested)
                        break;

                    // The delegate runs on the background loop, not on the caller's thread.
                    _pushFrameDel(trk);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.LogInformation("ObjectTrackerHandler.SendTracksLoop() cancelled for camera with moduleId {c}", ImageModuleId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in ObjectTrackerHandler.SendTracksLoop() for camera with moduleId {c}", ImageModuleId);
            }
        }
    }

    /// <summary>
    /// Only a disposing call cancels and stops anything. Any later call does nothing because of
    /// _disposed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // Cancelling first stops the loop consuming tracks before the tracker is stopped.
                _cts.Cancel();
                _objectTracker.Stop();
            }

            _disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
