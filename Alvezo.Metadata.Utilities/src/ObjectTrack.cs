/*
 * Tracks one detected object over time. Each positional `Update` feeds the bounding box into
 * `ObjectStatus` for motion and direction, and into `BestShotEvaluator`. When the evaluator
 * accepts a new best shot, the matching GOP frame is fetched from video history and held under
 * `_bestShotLock`. `PushMetaDataRequired` moves the track through the push states New, FirstSeen,
 * Updated, FinalizedPending and FinalizedPushed. `TryGetImageBuffer` hands out the held frame
 * once, packed as MP4. A metadata push waits until a best-shot frame is held or one has already
 * been sent. `ForceInitialBestShot` can supply one from the latest position image and finalize the
 * track.
 */
using Alvezo.Codecs;
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.Utilities.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;

namespace Alvezo.Metadata.Utilities;
/// <summary>
/// Represents a tracked object, containing its current state, motion evaluation, and best shot determination.
/// </summary>
public class ObjectTrack : IObjectTrack, IDisposable {
    /// <summary>
    /// Current step in the push sequence; it is copied to `ObjectStatus.CurrentPushState` whenever
    /// it changes.
    /// </summary>
    private TrackPushState _pushState = TrackPushState.New;
    private readonly ObjectTrackerConfig _config;
    private readonly ObjectStatus _objectStatus;
    private bool _finalized = false;
    /// <summary>
    /// Set by a motion-status event or a changed property, and cleared only when a push in the
    /// Updated state consumes it.
    /// </summary>
    private bool _statusChanged = false;
    private string _lastReasonForChange = string.Empty;
    /// <summary>
    /// Guards reading, replacing and releasing `_bestShot`.
    /// </summary>
    private object _bestShotLock = new object();
    /// <summary>
    /// Counts positional updates only; updates without a usable bounding box are not counted.
    /// </summary>
    private int _updateCount = 0;
    private bool _disposed;
    private TObjectProperties _internalObjectProperties;
    private readonly IVideoHistory _videoHistory;
    private readonly ILogger _logger;
    private readonly string _cameraIdentification;
    private readonly BestShotEvaluator _bestShotEvaluator;

    private VideoHistoryFrame? _bestShot;
    /// <summary>
    /// Incremented each time `GetImageToPush` releases the held frame; once it is above zero, the
    /// best-shot gate in `PushMetaDataRequired` no longer blocks pushes.
    /// </summary>
    private int _numBestShotSent;
    /// <summary>
    /// Time in ms since the last push was performed.
    /// </summary>
    private int TimeSinceLastPushed
    {
        get
        {
            // Measured on the object's own update timestamps, not wall-clock time, so it only
            // grows when updates arrive with later timestamps.
            return (int)(_internalObjectProperties.LastUpdated - _lastPushed).TotalMilliseconds;
        }
    }

    private DateTimeOffset _lastPushed = DateTimeOffset.MinValue;

    /// <summary>
    /// Example: last push at update time 10:00:01.000, current `LastUpdated` 10:00:01.800 and a
    /// span of 1000 gives 800 &lt; 1000, so the push is not allowed.
    /// </summary>
    private bool IsPushAllowed(int pushSpan_ms)
    {
        return TimeSinceLastPushed >= pushSpan_ms;
    }

    /// <summary>
    /// Updates the last push timestamp based on the object's current update time.
    /// </summary>
    private void UpdateLastPushed()
    {
        _lastPushed = _internalObjectProperties.LastUpdated;
    }

    public DateTimeOffset LastUpdatedLocal { get; private set; } = DateTimeOffset.Now;
    public DateTimeOffset FirstSeenLocal => DateTimeOffset.Now;

    public bool IsTimeout(int maxTimeNoUpdate_ms) {
        // This stopwatch restarts on each positional update, so the timeout counts real time since
        // the last valid bounding box.
        return _timeSinceLastUpdate.ElapsedMilliseconds >= maxTimeNoUpdate_ms;
    }
    public TimeSpan Age() => _timeSinceCreation.Elapsed;
    public TrackPushState CurrentPushState => _pushState;
    public string LastReasonForChange => _lastReasonForChange;
    public IObjectProperties Properties => _internalObjectProperties;
    public bool IsFinalized => _finalized;

    private readonly Stopwatch _timeSinceCreation = Stopwatch.StartNew();
    private readonly Stopwatch _timeSinceLastUpdate = Stopwatch.StartNew();

    /// <summary>
    /// Stays true until an accepted best shot resolves to a frame in video history; while true,
    /// each check stores a fallback frame.
    /// </summary>
    private bool _waitingForBestShot = true;
    /// <summary>
    /// Fallback frame taken at the latest update time, which `ForceInitialBestShot` uses when no
    /// best shot was found.
    /// </summary>
    private VideoHistoryFrame? _lastObjectUpdatePostionImage;

    public ObjectTrack(
        ObjectTrackerConfig config,
        TObjectProperties props,
        IVideoHistory videoHistory,
        ILogger logger,
        string cameraIdentification = "unknown-camera") {

        _logger = logger;
        _cameraIdentification = cameraIdentification;
        _objectStatus = new ObjectStatus(config.MotionThreshold, config.StatusSampleGranularity_ms, config.TrackHistoryDepth, _logger);
        _internalObjectProperties = props;
        _videoHistory = videoHistory;
        _config = config;
        // Subscribing before `Initialize` means that a status change raised by the first sample
        // already sets `_statusChanged`.
        _objectStatus.OnMotionStatusChanged += OnObjectStatusChanged;
        _bestShotEvaluator = new BestShotEvaluator(config, _logger);
        Initialize();
    }

    public void OnObjectStatusChanged(ObjectStatus.MotionStatus oldstatus, ObjectStatus.MotionStatus newstatus) {
        if(!_config.QuietMode && _logger.IsEnabled(LogLevel.Information)) {
            _logger.LogInformation($"TRAK[{Properties.OnvifId}] status changed from {oldstatus} to {newstatus}");
        }
        _statusChanged = true;
        _lastReasonForChange = "MotionStatus changed";
    }

    /// <summary>
    /// Initializes object status after track creation.
    /// </summary>
    private void Initialize() {
        // Seeds motion status and the track with the creation bounding box, so the first `Update`
        // already has an earlier sample to compare against.
        _objectStatus.CurrentPushState = _pushState = TrackPushState.New;
        _objectStatus.Update(_internalObjectProperties.BoundingBox, _internalObjectProperties.LastUpdated);
        _internalObjectProperties.UpdateTrack(_internalObjectProperties.BoundingBox, _internalObjectProperties.LastUpdated);
        _internalObjectProperties.Center = MetaDataUtilFunctions.CalcCenter(_internalObjectProperties.BoundingBox);
        _internalObjectProperties.Direction = _objectStatus.Direction;
        _internalObjectProperties.MotionStatus = _objectStatus.Status;
    }



    /// <summary>
    /// Forces the track into FinalizedPending state, indicating it is ready for final push.
    /// </summary>
    public void MarkAsFinalizedPending() {
        // Transition to FinalizedPending so next push will emit final data exactly once.
        _pushState = TrackPushState.FinalizedPending;
        _objectStatus.CurrentPushState = _pushState;
        _finalized = true;
    }

    public void RefreshStates() {
        _objectStatus.RefreshStates();
    }

    private enum BestShotState {
        None = 0,
        Candidate = 1,
        Promoted = 2
    }

    /// <summary>
    /// Updates object properties and processes motion state if bounding box changes.
    /// </summary>
    public string? Update(TObjectProperties props, bool updateposition = true) {

        var camTs = _videoHistory.NewestFrame?.Timestamp.ToString("hh:mm:ss.fff") ?? "n/a";
        var createTs = _internalObjectProperties.CreatedTime.ToString("hh:mm:ss.fff");
        var propsTs = props.LastUpdated.ToString("hh:mm:ss.fff");

        if (_logger.IsEnabled(LogLevel.Debug)) {
            _logger.LogDebug($"TRAK[{Properties.OnvifId}]: Update {props.Probability} {createTs}/{propsTs}  Cam:{camTs} pos:{updateposition}");
        }

        // Property changes alone mark the track for an Updated push, even when the position is not
        // updated.
        if (_internalObjectProperties.Update(props, updateposition)) {
            _lastReasonForChange = "Properties updated";
            _statusChanged = true;
        }

        // Zero or negative sizes are skipped, so motion, speed and the best-shot search never see
        // an empty box.
        if (updateposition && props.BoundingBox.Width > 0 && props.BoundingBox.Height > 0) {
            LastUpdatedLocal = DateTime.UtcNow;
            _timeSinceLastUpdate.Restart();

            // Motion results are copied into the properties after the status update, so
            // `Direction`, `CurrentSpeed` and `MotionStatus` describe this box.
            _objectStatus.Update(props.BoundingBox, props.LastUpdated);
            _internalObjectProperties.Center = MetaDataUtilFunctions.CalcCenter(props.BoundingBox);
            _internalObjectProperties.Direction = _objectStatus.Direction;
            _internalObjectProperties.CurrentSpeed = _objectStatus.CurrentSpeed;
            _internalObjectProperties.MotionStatus = _objectStatus.Status;
            _internalObjectProperties.CurrentPushState = _pushState;
            _updateCount++;

            if (_logger.IsEnabled(LogLevel.Debug)) {

                var bb = _internalObjectProperties.BoundingBox;
                float cx = (bb.Left + bb.Right) / 2f;
                float cy = (bb.Top + bb.Bottom) / 2f;
                if (_logger.IsEnabled(LogLevel.Debug)) {
               
                    _logger.LogDebug("TRAK[{Properties.OnvifId}]: MOTION Update#{Upd} MotionStatus={MotionStatus} CurrentSpeed={Speed:F6} Center=({CX:F3},{CY:F3})",_internalObjectProperties.OnvifId,_updateCount, _internalObjectProperties.MotionStatus, _internalObjectProperties.CurrentSpeed, cx, cy);
                }
            }

            // Only positional updates can produce a best-shot message; the return value is that
            // message or null.
            return CheckNewBestShot();

        } else if (_logger.IsEnabled(LogLevel.Debug)) {
            _logger.LogDebug("TRAK[{Properties.OnvifId}]: skipped position update", _internalObjectProperties.OnvifId);
        }

        return null;
    }

    /// <summary>
    /// Returns a best-shot message when a newly accepted best shot resolves to a video-history
    /// frame; otherwise it returns null.
    /// </summary>
    public string? CheckNewBestShot() {
        // If a new better shot is evaluated, commit it.
        if (_bestShotEvaluator.TryUpdateBestShot(_internalObjectProperties)) {

            var bb = _internalObjectProperties.BoundingBox;
            var id = _internalObjectProperties.OnvifId;
            var upd = _internalObjectProperties.LastUpdated;
            var upds = upd.ExcatTimeStr();


            if (_bestShotEvaluator.CurrentBestShot != null) {
                if (_logger.IsEnabled(LogLevel.Debug)) {
                    _logger.LogDebug($"{DbgClr.Cyan} TRAK[{Properties.OnvifId}, {upds}]: !!!!!!!!! NewBestShot !!!!!!!!!!! ");
                }

                lock (_bestShotLock) {
                    // The lookup result is assigned before the null check, so a failed lookup
                    // leaves `_bestShot` null even if a frame was held before.
                    _bestShot = _videoHistory.RefGopByTimestamp(upd);
                    _internalObjectProperties.BestShotProbability = _bestShotEvaluator.CurrentBestShot.Probability;

                    if(_bestShot != null) {
                        _waitingForBestShot = false;
                        _lastObjectUpdatePostionImage = null;
                        return BestShotMessage("");
                    }
                }
            }
        }

        // Keeps replacing the fallback frame with the one at the latest update until a real best
        // shot is found.
        if (_waitingForBestShot) {
            _lastObjectUpdatePostionImage = _videoHistory.RefGopByTimestamp(_internalObjectProperties.LastUpdated);
        }

        return null;
    }

    private void StoreBestShot() {
    }

    /// <summary>
    /// Builds one line: "B, &lt;update time&gt;, &lt;ONVIF id&gt;, &lt;oldest&gt;-&lt;newest
    /// history frame&gt;, &lt;best-shot time&gt; &lt;forced&gt;". A placeholder stands in when
    /// history is empty, and `_bestShot` must be non-null, which both callers check.
    /// </summary>
    private string BestShotMessage(string forced = "") {
        var t = _internalObjectProperties.OnvifId;
        var createTs = _internalObjectProperties.LastUpdated.ExcatTimeStr();
        var oldest = _videoHistory.OldestFrame;
        var newest = _videoHistory.NewestFrame;
        var oldestF = oldest != null ? oldest.Timestamp.ExcatTimeStr() : "xx:xx:xx.xxxx";
        var newestF = newest != null ? newest.Timestamp.ExcatTimeStr() : "xx:xx:xx.xxxx";
        var bestF = _bestShot!.Timestamp.ExcatTimeStr();

        return $"B, {createTs}, {t}, {oldestF}-{newestF}, {bestF} {forced}\n";
       
    }

    /// <summary>
    /// Promotes the last position image to best shot if none was sent yet and marks the track for its final push.
    /// </summary>
    public string? ForceInitialBestShot() {
        string? ret = null;
        // Acts only while no image has been released; after a send, it does nothing and returns
        // null.
        if (_numBestShotSent == 0) {
            // Promote candidate near LastUpdated even if its non-blur quality is unknown.
            lock (_bestShotLock) {
                var props = _internalObjectProperties;
                // Uses the held best shot if one exists; otherwise it uses the fallback image from
                // the last update, which may also be null.
                if(_bestShot == null) _bestShot = _lastObjectUpdatePostionImage; // could be null too...
                if (_bestShot != null) {
                    _waitingForBestShot = false;
                    ret = BestShotMessage(", FORCED");
                }
            }
            _lastObjectUpdatePostionImage = null;
            // Set even when no frame was found, so the next `PushMetaDataRequired` call returns
            // true and the track finalizes without an image.
            _pushState = TrackPushState.FinalizedPending;

            var red = DbgClr.Ansi(ConsoleColor.Red);

            if (_logger.IsEnabled(LogLevel.Debug)) {
                _logger.LogDebug($"{red}TRAK[{Properties.OnvifId}]: ForceInitialBestShot called, setting best shot to newest frame at {_bestShot?.Timestamp.ExcatTimeStr() ?? "n/a"}");
            }
        }

        return ret;
    }


    /// <summary>
    /// Retrieve current best shot frame and optionally release the reference so pushing is single-shot.
    /// </summary>
    private VideoHistoryFrame? GetImageToPush(bool releaseImageRef = true) {
        // Quick exit without locking; the read and release below happen under the lock so a frame
        // is handed out only once.
        if (_bestShot == null) { return null; }
        lock (_bestShotLock) {
            var ret = _bestShot;
            if (releaseImageRef) {
                _bestShot = null; // ensure only the first image is sent
                // Clearing the reference means that later calls return null until a new best shot
                // is accepted.
                _numBestShotSent++;
            }
            return ret;
        }
    }

    /// <summary>
    /// Returns false when no frame is waiting. Otherwise it packs the frame as MP4 into a group
    /// holding the frame time under time/local, the track id, the image type "bestshot" and the
    /// bytes.
    /// </summary>
    public bool TryGetImageBuffer([NotNullWhen(true)] out DataNode.Group? imageBuffer) {
        var newestFrame = GetImageToPush(true);
        if (newestFrame != null) {

            var bytes = newestFrame.ToMp4(out var zcodec, out var mdlength);
            _logger.LogDebug(DbgClr.Green + "Track[{oId}]: ---------> packed MP4 for camera {MediaChannel} codec {codec} size {size} gob:{goblen}", this.Properties.ObjectId, _cameraIdentification, zcodec, bytes.Length, mdlength);


            var i = DataNode.CreateGroup();
            i.GetGroup(NodeNames.time.NodeName).Set(NodeNames.local.NodeName, newestFrame.Timestamp);
            i.Set(NodeNames.trackid.NodeName, Properties.ObjectId.ToString());
            i.Set(NodeNames.trackimagetype.NodeName, NodeNames.bestshot.NodeName);

            i.Set(NodeNames.image.NodeName, bytes);
            imageBuffer = i.Build();
            return true;
        }
        imageBuffer = null;
        return false;
    }

    /// <summary>
    /// Gates are checked in order: final states first, then probability, update count, stale
    /// unknown motion, push interval and best-shot presence, then the state change itself. Each
    /// true result records the push time.
    /// </summary>
    public bool PushMetaDataRequired(int pushSpan_ms) {
        if (_logger.IsEnabled(LogLevel.Trace)) {
            _logger.LogTrace($"TRAK[{Properties.OnvifId}]: PushMetaDataRequired check: " +
                 $"state={_pushState}, updateCount={_updateCount}, prob={Properties.Probability:F2}, " +
                 $"status={_objectStatus.Status}, timeSincePush={TimeSinceLastPushed:F0}ms");
        }


        // Quick exit if already completed.
        if (_pushState == TrackPushState.FinalizedPushed)
            return false;

        // Allow finalization regardless of IsPushAllowed or timers when force-finalized.
        if (_pushState == TrackPushState.FinalizedPending) {
            // FinalizedPending skips every other gate, so a forced or timed-out track always gets
            // exactly one final push; the next call exits on FinalizedPushed.
            if(_logger.IsEnabled(LogLevel.Debug)) {
                _logger.LogDebug($"TRAK[{Properties.OnvifId}]: FinalizedPending track - allowing final push.");
            }
            _pushState = TrackPushState.FinalizedPushed;
            _objectStatus.CurrentPushState = _pushState;
            UpdateLastPushed();
            return true;
        }


        // Default threshold 0.3: a track at probability 0.25 is never pushed unless it is
        // finalized.
        if (Properties.Probability < _config.ProbabilityThreshold)
            return false;

        // With the default minimum of 0, this gate never blocks.
        if (_updateCount < _config.MinUpdateCountForNotification)
            return false;


        // A track whose motion status is still unknown after some seconds is not pushed.
        // The caller may use ForceInitialBestShot(...) to finalize such a track.
        if (_objectStatus.Status == ObjectStatus.MotionStatus.Unknown)
        {
            // Tracks still in Unknown motion are blocked only after 5 seconds of age; younger
            // Unknown tracks continue to the next gates.
            if (Age().TotalSeconds > 5)
            {
                return false;
            }
        }

        // The push interval is measured between update timestamps; see `TimeSinceLastPushed`.
        if (!IsPushAllowed(pushSpan_ms))
            return false;

        /*
         One more gate before we potentially send empty data to the RDS:
        If we did not yet have received a valid image to store, there is a significant chance to 
        receive the track metadata early without a valid BestShot gop frame
         */
        if (_bestShot == null && this._numBestShotSent == 0) {
                // Blocked until a best-shot frame is held or one has been sent, so metadata is not
                // pushed before any image exists for the track.
                return false;
        }

        // The first call that passes all gates moves New to FirstSeen and reports a push without
        // needing a status change.
        if (_pushState == TrackPushState.New) {
                _pushState = TrackPushState.FirstSeen;
                _objectStatus.CurrentPushState = _pushState;
                UpdateLastPushed();
                return true;
            
        }


        if (_pushState == TrackPushState.FirstSeen || _pushState == TrackPushState.Updated) {

            // Later pushes need a motion or property change; consuming the flag means each change
            // produces one Updated push.
            if (_statusChanged) {
                _pushState = TrackPushState.Updated;
                _objectStatus.CurrentPushState = _pushState;
                UpdateLastPushed();
                _statusChanged = false;

                return true;

            }
            else if (IsTimeout(_config.StandardObjectLifetime_ms)) {
                // Timeout leads to the final push now, so the track goes on to FinalizedPushed and
                // the final push is reported exactly once.
                this.MarkAsFinalizedPending();
                // `MarkAsFinalizedPending` sets `_finalized`, then the state moves straight on to
                // FinalizedPushed, because this call already reports the final push. Default
                // lifetime is 3600000 ms without a positional update.
                _pushState = TrackPushState.FinalizedPushed;
                _objectStatus.CurrentPushState = _pushState;
                UpdateLastPushed();
                return true;
            }
        }

        // Reached for FirstSeen or Updated tracks with no change and no timeout.
        return false;
    }

    public void AddContact(IObjectProperties props) {
        // Only the other track's `ObjectId` is passed to the properties.
        _internalObjectProperties.AddContact(props.ObjectId);
    }


    public void Dispose() {
        // Repeated calls return at once; the first call unsubscribes so `ObjectStatus` no longer
        // calls into this track.
        if (_disposed) return;

        // Unsubscribe from the status changed callback
        _objectStatus.OnMotionStatusChanged -= OnObjectStatusChanged;

        _disposed = true;
        GC.SuppressFinalize(this);
    }
}
