using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Channels;

using Microsoft.Extensions.Logging;

using Alvezo.Metadata;
using Alvezo.Metadata.Constants;
using Alvezo.Metadata.Utilities.Interfaces;

namespace Alvezo.Metadata.Utilities
{
  /// <summary>
  /// isNew is true only for tracks just created from an unmatched object.
  /// </summary>
  public delegate void OnTrackUpdatedDelegate(IObjectTrack track, bool isNew);

  /// <summary>
  /// Main tracker for remote plugin metadata - refactored to be thread-safe and testable.
  /// Implements serialized async producer-consumer for UpdateTrackStatusAsync.
  /// </summary>
  public class RemotePluginMetaDataTracker : Interfaces.IObjectTracker
  {
    /// <summary>
    /// Gets or sets the object finalize time in milliseconds (configurable)
    /// </summary>
    public int TrackFinalizeTime_ms { get; set; }

    /// <summary>
    /// Gets or sets the track push time in milliseconds (configurable)
    /// </summary>
    public int TrackPushTime_ms { get; set; }

    /// <summary>
    /// Gets the current number of confirmed objects being tracked (locked read)
    /// </summary>
    public int TrackCount
    {
      get
      {
        lock (_tracksLock)
        {
          return _tracks.Count;
        }
      }
    }

    /// <summary>
    /// Gets the channel for sending finished tracks with images
    /// </summary>
    public Channel<DataNode.Group> TracksToSendChannel { get; }

    /// <summary>
    /// Enables test mode (disables channel implementation and processes updates inline)
    /// </summary>
    public bool TestMode_SupressChannel { get; set; }

    /// <summary>
    /// Event raised when a track is updated
    /// </summary>
    public event OnTrackUpdatedDelegate OnTrackUpdated;

    /// <summary>
    /// Sets the debug log writer for instance-level debug logging
    /// </summary>
    public void SetDebugLogWriter(Action<string> writer)
    {
      _debugLogWriter = writer;
    }

    #region Private Fields
    private readonly object _tracksLock = new object();
    private readonly object _updateTrackStatusLock = new object();
    private List<IObjectTrack> _tracks = new List<IObjectTrack>();
    private EuclidianTrackMatcher _euklidianMatcher = new EuclidianTrackMatcher();
    private IDTrackMatcher _idMatcher = new IDTrackMatcher();
    private ObjectTrackerConfig _config;
    private readonly IVideoHistory _videoHistory;
    private Action<string> _debugLogWriter;

    // Logger
    private readonly ILogger _logger;

    private CancellationTokenSource _cts;
    private readonly ObjectIdGenerator _objectIdGenerator;

    // Verbose logging throttler - max once per 10 seconds
    private const int VERBOSE_LOG_THROTTLE_MS = 10000;
    private DateTime _lastVerboseLogTime = DateTime.MinValue;
    private int _lastLoggedTrackCount = -1;
    private long _totalImagesSent = 0;

    // Performance counters
    private long _completedTracksWithAllImages = 0;
    private long _completedTracksIncomplete = 0;

    private readonly ChannelObserver<DataNode.Group> _tracksToSendObserver;

    // Timers for periodic messaging
    private readonly Stopwatch _TenSecondsTimer = Stopwatch.StartNew();
    private readonly Stopwatch _MinuteTimer = Stopwatch.StartNew();

    // Statistics counters
    private List<int> _imageCountPerTrack = new List<int>();
    private readonly Channel<DataNode.Group> _notificationChannel;
    private readonly ChannelObserver<DataNode.Group> _notificationObserver;
    private int _lastPurgedFinalizedCount = 0;
    private DateTime _lastFinalizedPurgeCheck = DateTime.MinValue;

    #endregion

    /// <summary>
    /// Gets or sets the MC global identifier
    /// </summary>
    public string McGlobalIdentifier { get; set; } = string.Empty;

    /// <summary>
    /// Initializes a new instance of RemotePluginMetaDataTracker with dependency injection for ILogger
    /// </summary>
    public RemotePluginMetaDataTracker(ObjectTrackerConfig config, IVideoHistory videoHistory, ILoggerFactory loggerFactory, bool disableImageDedup = false)
    {
      _config = config;
      _videoHistory = videoHistory;
      _logger = loggerFactory.CreateLogger("RPMT");

      TrackFinalizeTime_ms = config.TrackFinalizeTime_ms;
      TrackPushTime_ms = config.TrackPushTime_ms;

      // Math.Max keeps a zero or negative configured capacity from reaching CreateBounded, which
      // rejects it. Example: 0 becomes 1.
      int notificationCapacity = Math.Max(1, _config.NotificationChannelCapacity);
      _notificationChannel = Channel.CreateBounded<DataNode.Group>(new BoundedChannelOptions(notificationCapacity)
      {
        FullMode = BoundedChannelFullMode.DropOldest,
        SingleReader = true,
        SingleWriter = true
      });
      _notificationObserver = new ChannelObserver<DataNode.Group>(_logger, "Notifications", _notificationChannel.Reader, notificationCapacity);
      _logger.LogInformation("notification channel initialized with capacity {Capacity}", notificationCapacity);

      int tracksCapacity = Math.Max(1, _config.TracksToSendChannelCapacity);
      TracksToSendChannel = Channel.CreateBounded<DataNode.Group>(new BoundedChannelOptions(tracksCapacity)
      {
        FullMode = BoundedChannelFullMode.DropWrite,
        SingleReader = true,
        SingleWriter = true
      });
      _tracksToSendObserver = new ChannelObserver<DataNode.Group>(_logger, "tracks-to-send", TracksToSendChannel.Reader, tracksCapacity);
      if (_logger.IsEnabled(LogLevel.Information))
      {
        _logger.LogInformation("tracks-to-send channel initialized with capacity {Capacity}", tracksCapacity);
      }

      _objectIdGenerator = new ObjectIdGenerator(_logger);
    }

    /// <summary>
    /// Starts the serialized producer-consumer async loop for track updates
    /// </summary>
    public void Start()
    {
      // Each Start creates a new token source. The loop task is not kept, and its exceptions are
      // handled inside the loop.
      _cts = new CancellationTokenSource();

      // Serialized async task for UpdateTrackStatusAsync
      _ = Task.Run(() => TrackStatusLoopAsync(_cts.Token));
    }

    /// <summary>
    /// Serialized producer-consumer async loop - ensures UpdateTrackStatusAsync never overlaps with itself
    /// Implements: while cancellation not requested -> wait 1000ms OR data arrives -> process batch -> sleep 20ms
    /// </summary>
    private async Task TrackStatusLoopAsync(CancellationToken token)
    {
      List<DataNode.Group> metaDataList = new List<DataNode.Group>();

      while (true)
      {
        try
        {
          // Exit if cancellation was requested
          if (token.IsCancellationRequested)
            break;

          // Wait for 1000ms OR data to become available
          var waitNewDataTask = _notificationChannel.Reader.WaitToReadAsync(token).AsTask();
          // If the timeout wins, the batch still runs with an empty list, so aging, finalization
          // and cleanup happen about once per second even without incoming data.
          var timeoutTask = Task.Delay(1000, token);

          Task completedTask = await Task.WhenAny(waitNewDataTask, timeoutTask);

          // Collect available data from channel
          if (completedTask == waitNewDataTask)
          {
            var available = await waitNewDataTask;
            if (!available)
            {
              // Channel completed without more items and without cancellation
              _logger.LogWarning("RPMT[]: Notification channel closed unexpectedly");
              break;
            }

            while (_notificationChannel.Reader.TryRead(out var metaData))
            {
              metaDataList.Add(metaData);
            }
          }

          await UpdateTrackStatusAsync(metaDataList, token);
          metaDataList.Clear();

          // Wait 20ms before checking for new data again
          await Task.Delay(20, token);
        }
        catch (OperationCanceledException)
        {
          // Cancellation surfaces here from WaitToReadAsync, Task.Delay or the awaited update, and
          // ends the loop.
          break;
        }
        catch (Exception ex)
        {
          // Other exceptions are logged and the loop continues, so one failing batch does not stop
          // tracking.
          _logger.LogError(ex, "Error in TrackStatusLoopAsync: " + ex.ToString());
          metaDataList.Clear();
        }
      }

      _logger.LogInformation("TrackStatusLoopAsync exiting");
    }

    /// <summary>
    /// Single source of truth for track updates - merged Phase 1 + Phase 2
    /// Called from async loop only, so never overlaps with itself
    /// </summary>
    private async Task UpdateTrackStatusAsync(List<DataNode.Group> metaDataList, CancellationToken cancellationToken)
    {
      // Phase 1: Update track states (inline - async synchrony guaranteed by caller loop)
      LockedUpdateTrackStatus(metaDataList, cancellationToken);

      // Phase 2: Notify tracks to send (I/O operations - pipelined with snapshot)
      await NotifyTracksToSendAsync();
    }

    /// <summary>
    /// Phase 1: Update track states (runs inline - called from async loop only)
    /// </summary>
    private void LockedUpdateTrackStatus(List<DataNode.Group> metaDataList, CancellationToken cancellationToken)
    {
      // Lock order is always _updateTrackStatusLock first, then _tracksLock, as in CleanUpTracks
      // and GetPushRequiredTracks. Keep that order to avoid deadlock. This outer lock keeps
      // test-mode calls and public callers from interleaving with the loop.
      lock (_updateTrackStatusLock)
      {
        // Check cancellation at start
        if (cancellationToken.IsCancellationRequested)
          return;

        // Acquire initial track snapshot
        List<IObjectTrack> updatedTracks;
        lock (_tracksLock)
        {
          // Working on a copy lets the batch append new tracks and match against them without
          // holding _tracksLock. _tracks itself only grows in the single AddRange after the batch.
          updatedTracks = _tracks.ToList();
        }

        foreach (IObjectTrack track in updatedTracks)
        {
          // ForceInitialBestShot
          if ((DateTimeOffset.UtcNow - track.LastUpdatedLocal).TotalMilliseconds > _config.ForcePushIfNotUpdated_ms &&
              track.CurrentPushState == TrackPushState.New)
          {
            string initialBestShotLog = track.ForceInitialBestShot();
            if (!string.IsNullOrEmpty(initialBestShotLog) && _debugLogWriter != null)
            {
              _debugLogWriter(initialBestShotLog);
            }
          }

          track.RefreshStates();
        }

        HashSet<Guid> updatedTrackIds = new HashSet<Guid>();
        List<IObjectTrack> newTracks = new List<IObjectTrack>();

        foreach (DataNode.Group metaData in metaDataList)
        {
            TObjectList objList = new TObjectList(metaData, _logger, _config);
          // Strictly greater: a repeated or older frame time leaves _lastFrameTime unchanged and
          // passes false to track.Update.
          bool newFrameTime = objList.FrameTime > _lastFrameTime;

          if( newFrameTime ) _lastFrameTime = objList.FrameTime;

          // log video2meta if new frame to check whether video is slow
          DateTimeOffset? newestFrameTime = _videoHistory.NewestFrame?.Timestamp;
          if (newestFrameTime != null && newFrameTime)
          {
            // The cast holds because newestFrameTime was checked for null. Example: newest video
            // frame at 12:00:01.500 and metadata frame at 12:00:00.200 give 1300 ms, which exceeds
            // 1 s and is logged.
            TimeSpan timeDiff = (TimeSpan)(newestFrameTime - _lastFrameTime);
            if (timeDiff > Max_Video2Meta)
              Max_Video2Meta = timeDiff;

            // Max_Video2Meta is a running maximum, reset every 10 s in NotifyTracksToSendAsync, so
            // once above 1 s this line repeats for each new frame until the reset.
            if (Max_Video2Meta.TotalSeconds > 1.0)
            {
              _logger.LogDebug($"High Video2Meta delay detected: {Max_Video2Meta.TotalMilliseconds} ms");
            }
          }

          // match objects of frame against all existing tracks
          foreach (TObjectProperties currObject in objList.Objects)
          {
            if (currObject != null && currObject.IsValidObject)
            {
              // Matching happens before the probability check so the debug log lists every valid
              // object. Objects below ProbabilityThreshold neither update nor create a track.
              IObjectTrack track = _idMatcher.Match(currObject, updatedTracks);

              if (_debugLogWriter != null)
              {
                string imageState = currObject.Image64 != null ? "I" : "-";
                string logStr = $"O, {objList.FrameTime.ExcatTimeStr()}, {currObject.OnvifId}, {currObject.Probability:F2}, {imageState}\n";
                _debugLogWriter(logStr);
              }

              if (currObject.Probability < _config.ProbabilityThreshold)
              {
                _logger.LogTrace($"[{currObject.OnvifId}]: probability too low: {currObject.Probability}");
                continue;
              }

              if (track != null)
              {
                string debugLog = track.Update(currObject, newFrameTime);

                if (!string.IsNullOrEmpty(debugLog) && _debugLogWriter != null)
                {
                  _debugLogWriter(debugLog);
                }

                if (!string.IsNullOrEmpty(currObject.Image64))
                {
                  _logger.LogDebug("{color}[{id}]: *** IPRO ***  image size: {size} bytes after: {age} ms",
                    DbgClr.Cyan, currObject.OnvifId, currObject.Image64.Length, (currObject.LastUpdated - track.Properties.CreatedTime).TotalMilliseconds);
                  currObject.Image64 = string.Empty; // prevent serializing 1 MB for logging below
                }

                updatedTrackIds.Add(track.Properties.ObjectId);
                // Handlers run synchronously on the loop thread while _updateTrackStatusLock is
                // held, so a slow handler delays the whole batch.
                OnTrackUpdated?.Invoke(track, false);

                // contact detection
                var trackDistList = _euklidianMatcher.CalcDistancesTo(currObject, updatedTracks);

                foreach (var pair in trackDistList)
                {
                  // Contacts need a distance below 0.02 to another track. The track's own entry is
                  // skipped by comparing ObjectId.
                  if (track.Properties.ObjectId.CompareTo(pair.Key.Properties.ObjectId) != 0 && pair.Value < 0.02)
                  {
                    track.AddContact(pair.Key.Properties);
                  }
                }
              }
              else
              {
                // no track found -> create new one and add to updated list (will be added after lock release)
                IObjectTrack newTrack = CreateNewTrackDeferred(currObject, updatedTrackIds);
                newTracks.Add(newTrack);
                // New tracks also go into the local list, so later objects in the same batch (e.g.
                // the next frame of that object) match this track instead of creating a duplicate.
                updatedTracks.Add(newTrack);
              }
            }
          }

        } // foreach metadata

        // Add all new tracks in a single critical section
        if (newTracks.Any())
        {
          lock (_tracksLock)
          {
            _tracks.AddRange(newTracks);
          }
        }

        // Log track count changes with throttling (max once per 10 seconds)
        DateTime now = DateTime.UtcNow;
        // Counts the local list, so tracks created this batch are included even though they were
        // just added to _tracks.
        int currentTrackCount = updatedTracks.Count;
        bool trackCountChanged = currentTrackCount != _lastLoggedTrackCount;
        bool timeThrottleExpired = (now - _lastVerboseLogTime).TotalMilliseconds >= VERBOSE_LOG_THROTTLE_MS;

        if (trackCountChanged || timeThrottleExpired)
        {
          _logger.LogTrace($"UpdateTrackStatus complete: {currentTrackCount} total tracks, {updatedTrackIds.Count} updated this cycle");
          _lastLoggedTrackCount = currentTrackCount;
          // The timestamp only moves when the window expires. Count changes are logged each time
          // without extending the window. GetPushRequiredTracks and NotifyTracksToSendAsync read
          // this same timestamp.
          if (timeThrottleExpired)
          {
            _lastVerboseLogTime = now;
          }
        }

        // Clears the caller's list. The loop and test-mode callers must not rely on its contents
        // afterwards.
        metaDataList.Clear();
      } // lock
    }

    /// <summary>
    /// Creates a new object track and adds it to local updatedTracks list.
    /// Does NOT add to _tracks (deferred to after the update loop).
    /// </summary>
    private IObjectTrack CreateNewTrackDeferred(TObjectProperties obj, HashSet<Guid> updatedTrackIds)
    {
      ObjectTrack track = new ObjectTrack(_config, obj, _videoHistory, _logger, McGlobalIdentifier);

      // ensure a valid object id
      if (obj.ObjectId == Guid.Empty || obj.ObjectId == default(Guid))
      {
        track.Properties.ObjectId = _objectIdGenerator.GenerateNewObjectId();
      }

      // A new track is always updated as if on a new frame, whatever the frame order.
      track.Update(obj, true);
      updatedTrackIds.Add(track.Properties.ObjectId);
      OnTrackUpdated?.Invoke(track, true);

      return track;
    }

    /// <summary>
    /// Notifies the tracker of metadata - appends to buffer for inline processing by async loop
    /// </summary>
    public async Task NotifyObjectAsync(DataNode.Group metaData, string cameraIdentification)
    {
      try
      {
        if (metaData == null)
          return;

        // Test mode: process updates inline without worker loop
        if (TestMode_SupressChannel)
        {
          // Test mode runs the full update, cleanup and push on the caller's thread, bypassing the
          // notification channel and the loop.
          var testList = new List<DataNode.Group> { metaData };
          await UpdateTrackStatusAsync(testList, CancellationToken.None);
          return;
        }

        // When CanAddItem returns false, the item is dropped here without a log line.
        if (_notificationObserver.CanAddItem())
        {
          if (!_notificationChannel.Writer.TryWrite(metaData))
          {
            _logger.LogWarning("Notification channel write failed (capacity={Capacity}) - item dropped", _config.NotificationChannelCapacity);
          }
        }
      }
      catch (Exception ex)
      {
        _logger.LogError(ex, "Error in NotifyObjectAsync: " + ex.ToString());
      }
    }

    /// <summary>
    /// Notifies the tracker of metadata with default camera identification
    /// </summary>
    public Task NotifyObjectAsync(DataNode.Group metaData)
    {
      return NotifyObjectAsync(metaData, McGlobalIdentifier);
    }

    /// <summary>
    /// Stops the async tracking loop
    /// </summary>
    public void Stop()
    {
      // Only signals cancellation. The loop exits at its next await or check.
      _cts?.Cancel();
    }

    // DEPRECATED - use GetTracksToPush() instead
    /// <summary>
    /// Determines if a track requires push update (legacy - use new state machine)
    /// </summary>
    public IEnumerable<IObjectTrack> GetPushRequiredTracks()
    {
      lock (_updateTrackStatusLock)
      {
        List<IObjectTrack> pushRequired = new();
        // Computed once per call from the shared throttle timestamp, which this method never
        // updates.
        bool allowDebugLogs = (DateTime.UtcNow - _lastVerboseLogTime).TotalMilliseconds >= VERBOSE_LOG_THROTTLE_MS;

        // Acquire consistent snapshot of tracks
        List<IObjectTrack> tracksSnapshot;
        lock (_tracksLock)
        {
          tracksSnapshot = _tracks.ToList();
        }

        if (allowDebugLogs)
        {
          _logger.LogInformation($"GetPushRequiredTracks: Checking {tracksSnapshot.Count} tracks for push requirements");
        }

        foreach (IObjectTrack track in tracksSnapshot)
        {
          // Use new state machine
          if (track.PushMetaDataRequired(TrackPushTime_ms))
          {
            _logger.LogTrace($"[{track.Properties.OnvifId}]: MC: {McGlobalIdentifier} " +
              $"push required - prob: {track.Properties.Probability:F2}, " +
              $"state: {track.CurrentPushState}, reason: {track.LastReasonForChange}, ");

            pushRequired.Add(track);
          }
        }

        if (allowDebugLogs)
        {
          _logger.LogInformation($"GetPushRequiredTracks: {pushRequired.Count} tracks ready to push");
        }

        return pushRequired;
      }
    }

    /// <summary>
    /// Applies image deduplication based on track state machine
    /// </summary>
    private IEnumerable<IObjectTrack> ApplyImageDeduplication(IEnumerable<IObjectTrack> tracks)
    {
      // Just yield tracks as-is, actual image inclusion happens in TryGetImageBuffer()
      foreach (var track in tracks)
      {
        yield return track;
      }
    }

    /// <summary>
    /// Creates a frame from tracks with optional image inclusion
    /// </summary>
    private DataNode.Group CreateFrameFromTracks(IEnumerable<IObjectTrack> tracks)
    {
      DataNode.IGroupBuilder frame = DataNode.CreateGroup();

      frame.Set(NodeNames.dataframetype.NodeName, NodeNames.frametypemetadata.NodeName);
      if (McGlobalIdentifier != string.Empty)
      {
        frame.GetGroup(NodeNames.gcoremediasource.NodeName)
            .Set(NodeNames.mcglobalidentifier.NodeName, McGlobalIdentifier);
      }

      frame.GetGroup(NodeNames.time.NodeName)
          .Set(NodeNames.local.NodeName, DateTimeOffset.Now);

      var objects = frame.GetList(NodeNames.objects.NodeName);
      var images = frame.GetList(NodeNames.trackimages.NodeName);
      int imagesCount = 0;

      foreach (var track in tracks)
      {
        objects.Add(track.Properties.Buffer);

        // Every track contributes its object buffer. An image entry is added only when
        // TryGetImageBuffer yields one.
        if (track.TryGetImageBuffer(out DataNode.Group image))
        {
          images.Add(image);
          imagesCount++;
        }
      }

      // tracks.Count() enumerates the sequence a second time.
      _logger.LogTrace("Frame of {size} tracks and {imgCount} images will be sent.", tracks.Count(), imagesCount);
      return frame.Build();
    }

    /// <summary>
    /// Gets tracks that need to be pushed (using new state machine)
    /// </summary>
    public IEnumerable<IObjectTrack> GetTracksToPush()
    {
      return GetPushRequiredTracks();
    }

    /// <summary>
    /// Gets tracks to send (legacy - use GetTracksToPush() with new state machine)
    /// </summary>
    public IEnumerable<IObjectTrack> GetTracksToSend()
    {
      // Legacy method - maintained for backward compatibility
      return ApplyImageDeduplication(GetTracksToPush());
    }

    /// <summary>
    /// Gets all confirmed objects
    /// </summary>
    public IEnumerable<IObjectTrack> GetTracks()
    {
      lock (_tracksLock)
      {
        return _tracks.ToList();
      }
    }

    /// <summary>
    /// Cleans up tracks that should be deleted and removes from tracking (using new state machine)
    /// </summary>
    public void CleanUpTracks()
    {
      List<IObjectTrack> deleteTracks = new List<IObjectTrack>();
      List<IObjectTrack> tracksToReschedule = new List<IObjectTrack>();

      // Get all tracks and evaluate state transitions
      List<IObjectTrack> tracksSnapshot;
      int beforePendingCount;
      int beforePushedCount;
      lock (_updateTrackStatusLock)
      {
        lock (_tracksLock)
        {
          tracksSnapshot = _tracks.ToList();
          beforePendingCount = _tracks.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPending);
          beforePushedCount = _tracks.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPushed);
        }

        foreach (IObjectTrack track in tracksSnapshot)
        {
          if (track is not ObjectTrack objTrack)
            continue;
          // Tracks whose final state was pushed are removed in this pass. Newly finalized tracks
          // are sent in phase 2 and removed in a later pass once they reach FinalizedPushed.
          if (objTrack.CurrentPushState == TrackPushState.FinalizedPushed)
          {
            // This track has been pushed in final state, mark for deletion immediately
            deleteTracks.Add(track);
            continue;
          }
          bool hasTimedOut = objTrack.IsTimeout(TrackFinalizeTime_ms);
          bool exceededMaxLifetime = objTrack.Age().TotalMilliseconds >= _config.StandardObjectLifetime_ms;

          if (hasTimedOut || exceededMaxLifetime)
          {
            // Track has timed out or exceeded max lifetime
            // Mark as FinalizedPending (awaiting acknowledgment that final state was sent)
            if (!objTrack.IsFinalized && objTrack.CurrentPushState != TrackPushState.FinalizedPending)
            {
              objTrack.MarkAsFinalizedPending();
              // Reschedule final push before clearing it on track
              tracksToReschedule.Add(track);

            }
            else if (objTrack.CurrentPushState == TrackPushState.FinalizedPending)
            {
              // Track is waiting for acknowledgment
              _logger.LogTrace($"[{objTrack.Properties.OnvifId}]: Already FinalizedPending, awaiting final push confirmation.");
            }
          }
        }

        // Report and remove finalized tracks
        foreach (IObjectTrack track in deleteTracks)
        {
          if (track is ObjectTrack)
          {
            // Note: Don't disable image sending here - the per-track state machine handles that
            int imageCount = 1;
            _imageCountPerTrack.Add(imageCount);

            // Count complete vs incomplete tracks
            if (imageCount >= 1)
              _completedTracksWithAllImages++;
            else
              _completedTracksIncomplete++;
          }
        }

        lock (_tracksLock)
        {
          foreach (IObjectTrack track in deleteTracks)
          {
            // Dispose and removal both happen under _tracksLock so readers of _tracks never see a
            // disposed track.
            track.Dispose();
            _tracks.Remove(track);
          }

          // Called here because the purge requires _tracksLock to be held.
          TryPurgeFinalizedPendingTracks_NoLock();
        }
      }

      // Phase 2: Mark tracks as finalized and prepare final frame for final images
      if (tracksToReschedule.Any())
      {
        // Final frame construction/image deduplication performed under a lock orchestrated in Update method
        IEnumerable<IObjectTrack> finalTracks = ApplyImageDeduplication(tracksToReschedule);
        if (finalTracks.Any())
        {
          DataNode.Group frame = CreateFrameFromTracks(finalTracks);
          if (!TracksToSendChannel.Writer.TryWrite(frame))
          {
            _logger.LogError("Failed to write final tracks to channel");
          }
          else
          {
            _logger.LogTrace($"Final push WriteAsync completed synchronously - {finalTracks.Count()} tracks written");
          }
        }
        else
        {
          _logger.LogWarning($"No tracks to send in final push. Finalized count was {tracksToReschedule.Count}");
        }
      }

      // These "after" counts come from the snapshot taken before removals, so removed tracks still
      // appear with their final state.
      int finalPendingCount = tracksSnapshot.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPending);
      int finalPushedCount = tracksSnapshot.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPushed);

      if (_config.EnableVerboseImagePushDiagnostics && _logger.IsEnabled(LogLevel.Debug))
      {
        _logger.LogDebug(
          "[CLEANUP] Track state summary: Pending(before={BeforePending}, after={AfterPending}), Pushed(before={BeforePushed}, after={AfterPushed}), removed={Removed}, newlyFinalized={NewFin}",
          beforePendingCount, finalPendingCount, beforePushedCount, finalPushedCount, deleteTracks.Count, tracksToReschedule.Count);
      }
    }

    /// <summary>
    /// Purges finalized-pending tracks when FinalizedPending count exceeds retention cap or age threshold.
    /// Must only be called under _tracksLock.
    /// </summary>
    private void TryPurgeFinalizedPendingTracks_NoLock()
    {
      DateTime now = DateTime.UtcNow;
      TimeSpan sinceLastPurgeCheck = now - _lastFinalizedPurgeCheck;
      bool purgeIntervalElapsed = sinceLastPurgeCheck.TotalMilliseconds >= _config.FinalizedTrackPurgeInterval_ms;

      int pendingBefore = _tracks.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPending);
      // The purge runs when the interval has elapsed or the pending count exceeds the cap.
      // Example: cap 50 with 60 pending runs even inside the interval.
      if (!purgeIntervalElapsed && pendingBefore <= _config.MaxFinalizedTrackRetention)
      {
        return;
      }

      _lastFinalizedPurgeCheck = now;

      List<ObjectTrack> finalizedTracks = _tracks
        .Select(t => t as ObjectTrack)
        .Where(t => t != null && t.CurrentPushState == TrackPushState.FinalizedPending)
        .OrderBy(t => t.LastUpdatedLocal)
        .ToList()!;

      if (finalizedTracks.Count == 0)
      {
        return;
      }

      List<ObjectTrack> purgeList = new List<ObjectTrack>();

      foreach (ObjectTrack track in finalizedTracks)
      {
        sinceLastPurgeCheck = now - track.LastUpdatedLocal;
        if (sinceLastPurgeCheck.TotalMilliseconds >= _config.FinalizedTrackMaxAge_ms)
        {
          purgeList.Add(track);
        }
      }

      int remainingAfterAgePurge = finalizedTracks.Count - purgeList.Count;
      // Example: 80 pending, 10 removed by age, cap 50 leaves 70, so the 20 oldest remaining are
      // also purged.
      if (remainingAfterAgePurge > _config.MaxFinalizedTrackRetention)
      {
        int extraNeeded = remainingAfterAgePurge - _config.MaxFinalizedTrackRetention;
        var additional = finalizedTracks.Where(t => !purgeList.Contains(t)).Take(extraNeeded).ToList();
        purgeList.AddRange(additional);
      }

      if (purgeList.Count == 0)
      {
        return;
      }

      foreach (ObjectTrack track in purgeList)
      {
        track.Dispose();
        _tracks.Remove(track);
      }

      _lastPurgedFinalizedCount = purgeList.Count;
      _logger.LogWarning(
        "[PURGE] Removed {Count} finalized-pending tracks (pending={PendingBefore}, cap={Cap}, ageLimitMs={AgeLimit})",
        purgeList.Count,
        pendingBefore,
        _config.MaxFinalizedTrackRetention,
        _config.FinalizedTrackMaxAge_ms);
    }

    /// <summary>
    /// Reports performance statistics
    /// </summary>
    private void ReportStatistics()
    {
      if (!_logger.IsEnabled(LogLevel.Information))
      {
        return;
      }

      double medianImagesPerTrack = 0;
      if (_imageCountPerTrack.Count > 0)
      {
        var sorted = _imageCountPerTrack.OrderBy(x => x).ToList();
        // Median of the sorted counts. Example: [1,2,5,7] gives (2+5)/2 = 3.5, and [1,3,9] gives
        // 3.
        int mid = sorted.Count / 2;
        medianImagesPerTrack = sorted.Count % 2 == 0
          ? (sorted[mid - 1] + sorted[mid]) / 2.0
          : sorted[mid];
      }

      long totalCompletedTracks = _completedTracksWithAllImages + _completedTracksIncomplete;
      // Guards against division by zero before any track has completed.
      double completePercent = totalCompletedTracks > 0
        ? (100.0 * _completedTracksWithAllImages) / totalCompletedTracks
        : 0;

      _logger.LogInformation(
        "[STATISTICS] Camera: {CameraId} | Images sent: {ImagesSent} | Complete tracks (3 images): {CompleteCount} | Incomplete tracks (<3 images): {IncompleteCount} | Complete %: {CompletePercent:F1}% | Median images/object: {MedianRatio:F2} | Total finalized: {TotalFinalized}",
        McGlobalIdentifier,
        _totalImagesSent,
        _completedTracksWithAllImages,
        _completedTracksIncomplete,
        completePercent,
        medianImagesPerTrack,
        totalCompletedTracks
      );
    }

    private TimeSpan Max_Video2Meta = TimeSpan.FromHours(0);

    private DateTimeOffset _lastFrameTime;

    /// <summary>
    /// Notifies that tracks are ready to send with images - triggered by periodic timer
    /// </summary>
    private async Task NotifyTracksToSendAsync()
    {
      // Update _tracks to remove disposed (finalized) tracks
      CleanUpTracks();

      // Then get tracks that are ready for push
      List<IObjectTrack> notifyTrackList = GetTracksToSend().ToList();

      if (_config.EnableVerboseImagePushDiagnostics && _logger.IsEnabled(LogLevel.Debug))
      {
        // Count track states
        List<IObjectTrack> snapshot;
        lock (_tracksLock)
        {
          snapshot = _tracks.ToList();
        }
        int pendingCount = snapshot.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPending);
        int pushedCount = snapshot.Count(t => (t as ObjectTrack)?.CurrentPushState == TrackPushState.FinalizedPushed);
        _logger.LogDebug("[NOTIFY] TracksToSend count={Count}, finalizedPending={Pending}, finalizedPushed={Pushed}",
          notifyTrackList.Count(), pendingCount, pushedCount);
      }

      // Log with throttling
      DateTime now = DateTime.UtcNow;
      if ((now - _lastVerboseLogTime).TotalMilliseconds >= VERBOSE_LOG_THROTTLE_MS)
      {
        ILogger myLogger = _logger;
        myLogger.LogInformation($"NotifyTracksToSend: {(notifyTrackList != null ? notifyTrackList.Count() : 0)} tracks to send");
      }

      // The 10 s window restarts here, bounding how long a past video delay peak is kept.
      if (_TenSecondsTimer.ElapsedMilliseconds > 10000)
      {
        _TenSecondsTimer.Restart();
        // reset max diff value
        Max_Video2Meta = TimeSpan.FromMilliseconds(0);
      }

      // Report statistics only once per minute
      if (_MinuteTimer.ElapsedMilliseconds > 60000)
      {
        _MinuteTimer.Restart();
        ReportStatistics();
      }

      if (notifyTrackList == null || !notifyTrackList.Any())
        return;

      // Create frame and add images for tracks that should send images
      DataNode.Group frame = CreateFrameFromTracks(notifyTrackList);

      // Write to channel for distribution
      if(_tracksToSendObserver.CanAddItem()) TracksToSendChannel.Writer.TryWrite(frame);

      _logger.LogTrace("TracksToSendChannel write completed - {Count} tracks queued", notifyTrackList.Count());
    }
  }
}
