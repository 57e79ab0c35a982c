using System.Buffers;
using System.Net;
using System.Runtime.InteropServices;
using Alvezo.Codecs;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using PluginLoader;
using PluginLoader.Enums;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Metadata;
using RtspClientSharp;
using RtspClientSharp.Rtsp;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;

namespace MeldaTro.Lib.Onvif;

/// <summary>
/// General Onvif implementation of an RTSP streaming instance.
/// </summary>
public abstract class OnvifMediaBaseRtspStreamer : IOnvifImageStreamer, IDisposable
{
    private readonly Guid _id;
    private readonly uint _cameraProfileIndex;
    private readonly string _tag;

    protected readonly IImageStreamProvider _imageModule;
    protected readonly IMetadataChannel _metadataModule;

    private SemaphoreSlim _streamActive = new(1, 1);
    private CancellationTokenSource _cancelAll = new();
    private readonly ArrayPool<byte> _framePool = ArrayPool<byte>.Shared;
    // Holds SPS/PPS (H.264) or VPS/SPS/PPS (H.265) for prepending to IFrames
    private ArraySegment<byte> _h264ParameterSegment = ArraySegment<byte>.Empty;
    private ArraySegment<byte> _h265ParameterSegment = ArraySegment<byte>.Empty;

    private CancellationTokenSource? _cancelStream;
    private Task currentTask = Task.CompletedTask;
    private object _protect = new object();
    private ImageCodecType? _imageCodecType;

    // per-stream state
    private StreamTask? _latestStreamTask;
    private ImageResolution? _latestResolution;
    private bool _pendingSettings;

    private readonly SemaphoreSlim _disposeSemaphore = new(1, 1);
    private bool _disposed;

    /// <summary>
    /// Tracks whether the sync failed state was reported. Cleared once the
    /// connection succeeds or frames are flowing again, so the OK state is
    /// reported when recovering from a failure. Written from RTSP retry loops
    /// and the frame receive callback; declared volatile.
    /// </summary>
    private volatile bool _syncFailedReported = false;

    protected OnvifMediaBaseRtspStreamer(IImageStreamProvider imageModule, IMetadataChannel metadataModule, Guid streamId, string streamTag, uint cameraProfileIndex)
    {
        _id = streamId;
        _imageModule = imageModule;
        _metadataModule = metadataModule;
        _tag = streamTag;
        _cameraProfileIndex = cameraProfileIndex;
    }

    public Guid Id => _id;
    public uint CameraProfileIndex => _cameraProfileIndex;
    public string Tag => _tag;

    protected abstract Task<Uri> GetStreamUri();

    protected abstract void ConfigureStream(IStreamSettings streamSettings, Guid moduleId, ImageResolution requestedResolution, uint? frameDistanceInMilliseconds, float? qualityLevel);

    protected abstract void SetImageResolution(ImageResolution resolution);

    protected ILogger Logger => _imageModule.Logger;

    /// <summary>
    /// Every tag other than "live" uses the storage settings.
    /// </summary>
    protected IStreamSettings StreamSettings => _imageModule.GetStreamSettings(_tag == "live" ? "live" : "storage");

    private bool UseForMetadataSnapshot => _tag == "storage";

    protected OnvifHelper GetOnvifHelper()
    {
        // If the module has no ready helper, a fresh helper with default connection settings is
        // built. When runtime data exists, the runtime data's shared semaphore is passed to it.
        var runtimeData = (_imageModule as IOnvifModule)?.RuntimeData;
        if (runtimeData?.Helper != null) return runtimeData.Helper;
        if (runtimeData != null)
            return new OnvifHelper(new BaseConnectionSettings(), Logger, runtimeData.DynacolorGetVideoEncoderConfigurationOptionsSemaphore);
        return new OnvifHelper(new BaseConnectionSettings(), Logger);
    }

    /// <summary>
    /// Return true if this streamer should handle the raw frame for its own processing.
    /// </summary>
    protected virtual bool TryHandleRawFrame(RawFrame e)
    {
        return false;
    }

    private void _rtspClient_FrameReceived(object? sender, RawFrame e)
    {
        FrameType frameType;
        ByteString payload;
        if (TryHandleRawFrame(e))
        {
            return;
        }

        if (e is RawH264Frame f264RawFrame)
        {
            // H.264
            _imageCodecType = ImageCodecType.H264;
            // Parameter sets are stored and never pushed on their own. They are prepended to each
            // following key frame.
            if (e is RawH264SpsPpsSegment)
            {
                _h264ParameterSegment = f264RawFrame.FrameSegment;
                if (UseForMetadataSnapshot)
                    _metadataModule.SendVideoParameters(_h264ParameterSegment.ToArray(),
                        H26xCodec.H264);
                return;
            }
            else
            {
                if (e is RawH264IFrame)
                {
                    // Use concat to avoid memory allocation
                    frameType = FrameType.I;
                    payload = ConcatFrameSegments(_h264ParameterSegment, f264RawFrame.FrameSegment);
                }
                else
                {
                    frameType = FrameType.P;
                    payload = ByteString.CopyFrom(f264RawFrame.FrameSegment);
                }
            }
        }
        else if (e is RawH265Frame f265RawFrame)
        {
            // H.265
            _imageCodecType = ImageCodecType.H265;
            // H.265 keeps its own parameter segment, separate from the H.264 one.
            if (e is RawH265Parameters)
            {
                _h265ParameterSegment = f265RawFrame.FrameSegment;
                if (UseForMetadataSnapshot)
                    _metadataModule.SendVideoParameters(_h265ParameterSegment.ToArray(),
                        H26xCodec.H265);
                return;
            }
            else
            {
                if (e is RawH265IFrame)
                {
                    // Use concat to avoid memory allocation
                    frameType = FrameType.I;
                    payload = ConcatFrameSegments(_h265ParameterSegment, f265RawFrame.FrameSegment);
                }
                else
                {
                    frameType = FrameType.P;
                    payload = ByteString.CopyFrom(f265RawFrame.FrameSegment);
                }
            }
        }
        else if (e is RawJpegFrame fJpegRawFrame)
        {
            // JPEG
            frameType = FrameType.I;
            _imageCodecType = ImageCodecType.Jpg;
            payload = ByteString.CopyFrom(fJpegRawFrame.FrameSegment);
        }
        else
        {
            // Not something we can even parse
            return;
        }

        // Every branch that reaches this line has set _imageCodecType, so .Value is never taken on
        // null here.
        _imageModule.PushImage(payload, _imageCodecType.Value, frameType, Id, e.Timestamp);
        // Only the storage stream feeds metadata snapshots. The payload is copied into a new array
        // for that purpose.
        if (UseForMetadataSnapshot)
            _metadataModule.SendVideoFrame(e.Timestamp, payload.ToByteArray(), frameType == FrameType.I);

        // Video is flowing again after a period of sync failure — report OK.
        if (_syncFailedReported)
            ReportSyncOk();

        if (_disposed)
        {
            Logger.LogWarning("Pushing images from disposed stream {Id}", Id);
        }
    }

    /// <summary>
    /// ArrayPool is used to reduce memory usage as much as possible.
    /// </summary>
    private ByteString ConcatFrameSegments(in ArraySegment<byte> parameters, in ArraySegment<byte> frame)
    {
        // Example: a 30-byte parameter set and a 5000-byte key frame give totalLength 5030. Before
        // any parameter set has arrived, parameters is empty and the key frame is sent without a
        // prefix.
        var totalLength = parameters.Count + frame.Count; // calculate total length
        // Rent may return an array longer than totalLength, so every later step is bounded by
        // totalLength and never by buffer.Length.
        byte[] buffer = _framePool.Rent(totalLength); // rent array from framePool
        Buffer.BlockCopy(parameters.Array!, parameters.Offset, buffer, 0, parameters.Count); // Note: Count != Array.Length -> cannot use _parameterSegment.Array directly
        Buffer.BlockCopy(frame.Array!, frame.Offset, buffer, parameters.Count,
            frame.Count); // Note: Count != Array.Length -> cannot use frameSegment.Array directly
        // ByteString.CopyFrom copies the bytes, which is what allows the rented buffer to go back
        // to the pool straight afterwards.
        ByteString result =
            ByteString.CopyFrom(
                buffer, 0,
                totalLength);
        _framePool.Return(buffer);
        return result;
    }

    public void HandleStreamTask(StreamTask streamTask, ImageResolution requestedResolution)
    {
        if (_disposed)
            return;
        
        // The change check also records the request, so it runs before the storage/live filter and
        // the filter does not stop the baseline from being updated.
        if (!StreamTaskHasChanged(streamTask, requestedResolution))
        {
            return;
        }

        // preventing multiple streams on this instance
        if (_tag == "storage" && streamTask.StreamTag == "live")
            return;

        Task.Run(() =>
        {
            // setting new stream settings dynamically
            try
            {
                ConfigureStream(StreamSettings, _imageModule.ModuleId, requestedResolution,
                    streamTask.FrameDistanceInMilliseconds, streamTask.QualityLevel);
            }
            catch (Exception ex)
            {
                Logger.LogError("{message}", ex.Message);
            }
        }, _cancelAll.Token);
    }

    private bool StreamTaskHasChanged(StreamTask newStreamTask, ImageResolution newResolution)
    {

        // This is true only when every field equals the last stored request, so the method returns
        // true when anything differs.
        var changed =
            newStreamTask.FrameDistanceInMilliseconds == _latestStreamTask?.FrameDistanceInMilliseconds
            && newStreamTask.AudioActivated == _latestStreamTask?.AudioActivated
            && newStreamTask.QualityLevel == _latestStreamTask?.QualityLevel
            && newResolution.Width == _latestResolution?.Width
            && newResolution.Height == _latestResolution?.Height;

        // The new request is stored before the forced-settings check, so a forced call still
        // updates the baseline for later comparisons.
        _latestStreamTask = newStreamTask;
        _latestResolution = newResolution;

        // if we got triggered manually by an onSettingsChanged event, ignore changed check
        if (_pendingSettings)
        {
            _pendingSettings = false;
            return true;
        }

        return !changed;
    }

    /// <summary>
    /// Runs the stream until it gets cancelled.
    /// Only one stream per instance is allowed at the same time.
    /// </summary>
    private async Task StartStreamInternal()
    {
        try
        {
            Logger.LogTrace("RTSP: {CtlteId} starting up...", Id);
            await Task.Delay(1200); // slight delay to have all information present
            // _streamActive admits one running stream. While it is held, StreamActive() reports
            // true because CurrentCount is 0.
            if (!await _streamActive.WaitAsync(1000)) // initial delay set to min 1000ms to ensure disposal task was able to finish
            {
                Logger.LogWarning("RTSP: Hard prevented multiple streams from being started on the same instance via semaphore.");
                return;
            }

            try
            {
                // The token source is installed by StartStream. If it is already gone, the stream
                // was stopped before this routine ran.
                var cts = _cancelStream?.Token ?? new CancellationToken(true);

                var settings = (_imageModule.PluginSettings as PluginSettings)?.DeviceSettings
                                   .ConnectionSettings ??
                               throw new Exception($"Could not get or cast {typeof(BaseConnectionSettings)}.");

                OnvifHelper? onvifHelper = GetOnvifHelper();

                var uri = await GetStreamUri();

                Logger.LogTrace("RTSP: Uri: {uri}", uri);

                var credentials = new NetworkCredential(settings.User, settings.PassEnc);
                var connectionParameters = new ConnectionParameters(uri, credentials)
                {
                    RequiredTracks = RequiredTracks.Video,
                    ReceiveTimeout = TimeSpan.FromSeconds(10),
                    RtpTransport = RtpTransportProtocol.AutoDetect,
                    AllowInvalidCertificates = settings.AllowNoCertificate
                };
                // Only UDP overrides the transport. Every other format keeps AutoDetect.
                switch (StreamSettings.ProtocolFormat)
                {
                    case PluginProtocolFormat.UDP:
                        connectionParameters.RtpTransport = RtpTransportProtocol.UDP;
                        break;
                    default:
                        break;
                }

                var rtspClient = new RtspClient(connectionParameters);
                rtspClient.FrameReceived += _rtspClient_FrameReceived;

                // dispose the client once the stream gets cancelled
                cts.Register(() => DisposeRtspClient(rtspClient));
                if (cts.IsCancellationRequested)
                {
                    Logger.LogTrace($"Stream canceled. last state was: StopStream - IsCancellationRequested.");
                    return;
                }

                await RtspReceiveAsync(rtspClient, cts);

                // clean streaming parameters and cose task
                cts = default;
                settings = null;
            }
            catch (Exception e)
            {
                Logger.LogError($"RTSP: Exception in RunStream: {e}");
                throw;
            }
            finally
            {
                _streamActive.Release();
                Logger.LogTrace("RTSP: Stream {id} ended and released.", Id);
            }
        }
        catch (Exception e)
        {
            Logger.LogError("RTSP: Exception in _startStream(): {e}", e);
        }
    }

    private async Task RtspConnectAsync(RtspClient client, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await client.ConnectAsync(new(){Token = cancellationToken});
                // Connect succeeded — clear any failure state.
                ReportSyncOk();
                break;
            }
            catch (RtspClientException e)
            {
                Logger.LogWarning("RTSP: Exception in RtspClient.RtspConnect: {e}", e);
                // A timeout has already used up the 10-second ReceiveTimeout, so only other RTSP
                // errors wait that long again before retrying.
                if (e.InnerException is not TimeoutException) // onvif cameras always throw TimeoutException after 10s.
                {
                    // If the token is cancelled during this delay, the OperationCanceledException
                    // goes up to RtspReceiveAsync, where the loop condition ends retrying.
                    await Task.Delay(client.ConnectionParameters.ReceiveTimeout, cancellationToken);
                }
                // Report Failed on every failure — this handles cameras that go offline
                // mid-stream without triggering an RtspReceiveAsync retry (e.g. cameras
                // that stop sending TCP ACKs rather than resetting the connection).
                ReportSyncFailedState();
            }
            catch (Exception e)
            {
                // An error that is not an RTSP error ends the connect loop instead of retrying.
                ReportSyncFailedState();
                Logger.LogError("RTSP: Exception in RtspClient.RtspConnect: {e}", e);
                break;
            }
        }
    }

    /// <summary>
    /// Reports a sync failure state to the platform and remembers that it was reported,
    /// so the OK state gets reported once frames are flowing again.
    /// </summary>
    private void ReportSyncFailedState()
    {
        _imageModule.ReportSyncState(SyncState.Failed);
        _syncFailedReported = true;
    }

    /// <summary>
    /// Reports a sync OK state to the platform, clearing the failure flag.
    /// A subsequent failure (e.g. camera goes offline again) will trigger a new
    /// Failed report via ReportSyncFailedState().
    /// </summary>
    private void ReportSyncOk()
    {
        _syncFailedReported = false;
        _imageModule.ReportSyncState(SyncState.Detected);
    }

    private async Task RtspReceiveAsync(RtspClient client, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                await RtspConnectAsync(client, cancellationToken);
                // ReceiveAsync returns or throws when the session ends. The outer loop then
                // reconnects until cancellation.
                await client.ReceiveAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // loop condition decides whether to go on
            }
            catch (RtspClientException e)
            {
                Logger.LogWarning("RTSP: Exception in RtspClient.RtspReceive: {e}", e);
                ReportSyncFailedState();
                if (e.InnerException is not TimeoutException)
                {
                    await Task.Delay(client.ConnectionParameters.ReceiveTimeout, cancellationToken);
                }
            }
            catch (InvalidOperationException e)
            {
                // occurs when trying to start stream after stop (was disposed)
                ReportSyncFailedState();
                Logger.LogWarning("RTSP: Exception in RtspClient.RtspReceive: {e}", e);
                continue;
            }
            catch (Exception e)
            {
                ReportSyncFailedState();
                Logger.LogError("RTSP: Exception in RtspClient.RtspReceive: {e}", e);
                break;
            }
        }
    }

    /// <summary>
    /// Indicates whether the stream is still active or was stopped altogether.
    /// </summary>
    private bool StreamActive()
    {
        // CurrentCount is 0 only while StartStreamInternal holds the semaphore, including during
        // its 1200 ms start-up delay after it acquires it.
        return _streamActive.CurrentCount == 0;
    }

    /// <summary>
    /// Starts the image streaming after the streaming source has been initialised externally.
    /// </summary>
    public void StartStream()
    {
        if (_disposed)
            return;
        
        _disposeSemaphore.Wait();
        if (_disposed)
            return;

        try
        {
            // This prevents a second start while a stream is running or still starting (a second task
            // would replace the one StopStream waits for). StartStreamInternal also guards against
            // this with its own semaphore wait.
            if (StreamActive() || !currentTask.IsCompleted)
                return;
            
            // Any token left from an earlier run is cancelled first, so the client registered on
            // it is disposed before a new client is created.
            _cancelStream?.Cancel();
            _cancelStream = new();
            currentTask = Task.Run(() => StartStreamInternal());
        }
        finally
        {
            _disposeSemaphore.Release();
        }
    }

    /// <summary>
    /// Stops the image stream but leaves the streaming source unaltered.
    /// </summary>
    public void StopStream()
    {
        try
        {
            lock (_protect)
            {
                // Cancelling the stream token disposes the RTSP client through the registered
                // callback, which makes the receive loop end so the Wait below can finish.
                _cancelStream?.Cancel();

                if (currentTask != null && !currentTask.IsCanceled)
                    currentTask.Wait();
            }
        }
        catch (Exception e)
        {
            Logger.LogError("RTSP: Exception in StopStream: {e}", e);
        }
        finally
        {
            // The finally block always resets the state, even if the wait threw, so a later
            // StartStream begins from a clean task.
            _cancelStream = null;
            currentTask = Task.CompletedTask;
        }
    }
  
    public ImageStreamInfo GetStreamInfo()
    {
        return new ImageStreamInfo()
        {
            Id = Id,
            Resolution = _latestResolution
        };
    }

    public void UpdateImageResolution(ImageResolution resolution)
    {
        if (_disposed)
            return;
        
        Task.Run(() =>
        {
            try
            {
                ConfigureStream(StreamSettings, _imageModule.ModuleId, resolution, null, null);
            }
            catch (Exception ex)
            {
                Logger.LogError("{ex}", ex);
            }
        }, _cancelAll.Token);
    }

    /// <summary>
    /// Called when platform settings changed. Dynamically set new settings if needed.
    /// </summary>
    public void OnSettingsChanged()
    {
        // The flag must be set before HandleStreamTask runs so that StreamTaskHasChanged reports a
        // change even when the task and resolution are the same as before.
        _pendingSettings = true;

        // Use last known frame timing/resolution to force re-config
        if (_latestStreamTask != null && _latestResolution != null)
        {
            HandleStreamTask(_latestStreamTask, _latestResolution);
            return;
        }

        // Fallback: steer onto a requested DSS index if that is the desired mode
        if ((_imageModule.PluginSettings as PluginSettings)?.GetChannelSettings(_imageModule.ModuleId)?.StreamingBehaviour == PluginStreamingBehaviour.PluginSteeringRequestedStreams
            && (_imageModule.PluginSettings as PluginSettings)?.GetChannelSettings(_imageModule.ModuleId)?.DSSSettings is BaseDSSSettings dssSettings
            && dssSettings.RequestedStreams.TryGetValue(_cameraProfileIndex, out DSSStreamParams requestedStreamParams)
           )
        {
            // Unlike HandleStreamTask, this path calls ConfigureStream synchronously on the
            // caller's thread.
            ConfigureStream(StreamSettings, _imageModule.ModuleId, requestedStreamParams.Resolution, null, null);
        }
    }

    private void DisposeRtspClient(RtspClient client)
    {
        // The handler is detached before disposing, so the callback receives no frames from this
        // client after disposal.
        client.FrameReceived -= _rtspClient_FrameReceived;
        client.Dispose();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        // serialize disposal
        _disposeSemaphore.Wait();
        try
        {
            if (_disposed)
                return;
            
            if (disposing)
            {
                // The stream is stopped before _cancelAll is cancelled. Each step has its own
                // catch, so a failure in the first step does not skip the second.
                try { StopStream(); }
                catch (Exception ex) { Logger.LogError("RTSP: Dispose - Exception in StopStream: {ex}", ex); }

                try { _cancelAll.Cancel(); }
                catch (Exception ex) { Logger.LogError("RTSP: Dispose - Exception in CancelAll: {ex}", ex); }
            }

            Logger.LogDebug("Stream {Id} disposed", Id);
            // _disposed is set only after the cleanup, while _disposeSemaphore is held, so
            // StartStream cannot start a stream in the middle of disposal.
            _disposed = true;
        }
        finally
        {
            _disposeSemaphore.Release();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
