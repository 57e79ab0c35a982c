/*
 * Bridges an image source and the host. Host commands to start, stop, list and assign image
 * streams are routed to abstract hooks, and frames return through PushImage as commands tagged
 * with this module's id. Stream tasks arrive tagged live or storage; HandleStreamTask may drop,
 * retag or merge them according to the channel's merge behaviour, caches the result per tag, picks
 * a streamer and registers it with a StreamManager that starts and stops streamers by tag. Under
 * dynamic stream selection, streamers are instead configured by position from the DSS settings and
 * chosen by nearest pixel area. OnStreamsReady replays the cached tasks once the derived class has
 * its streamers, and settings changes reapply the stream configuration.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using Models; // For Uuid
using PluginLoader;
using PluginLoader.Enums;
using PluginLoader.Modules;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using StreamSelectionBehaviour = PluginLoader.Enums.StreamSelectionBehaviour;
using SyncState = PluginLoader.Enums.SyncState;
using Type = System.Type;
using MeldaTro.Api.Structures;
using MeldaTro.SharedUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MeldaTro.Sdk.Modules;

public abstract class ImageModuleBase : PluginModuleBase, IImageModule, IImageStreamProvider
{
    /// <summary>
    /// Holds the tag-to-streamer registrations; it is created in the constructor and disposed in
    /// OnDispose.
    /// </summary>
    private readonly StreamManager _streamManager;

    /// <summary>
    /// Gets the plugin ID of the owner of this module.
    /// </summary>
    Guid IImageStreamProvider.PluginId => Owner.InstanceId;

    /// <summary>
    /// Gets the settings for the plugin that owns this module.
    /// </summary>
    IBasePluginSettings IImageStreamProvider.PluginSettings => PluginSettings;

    /// <summary>
    /// Gets the logger from the base plugin.
    /// </summary>
    ILogger IImageStreamProvider.Logger => Logger;

    /// <summary>
    /// Read from the channel settings on every access, so a settings change switches the mode at
    /// once; without channel settings for this module the mode is Individually.
    /// </summary>
    public PluginStreamingBehaviour StreamingBehaviour => PluginSettings.GetChannelSettings(ModuleId)?.StreamingBehaviour ?? PluginStreamingBehaviour.Individually;
    /// <summary>
    /// Falls back to default DSS settings when none are configured; these are rebuilt on each
    /// access.
    /// </summary>
    private BaseDSSSettings DSSSettings => PluginSettings.GetChannelSettings(ModuleId)?.DSSSettings ?? new BaseDSSSettings();

    /// <summary>
    /// Starts the stream identified by the specified stream ID.
    /// </summary>
    /// <param name="streamId">The ID of the stream to start.</param>
    protected abstract void StartStream(Guid streamId);

    /// <summary>
    /// Releases the resources used by the stream identified by the specified stream ID.
    /// </summary>
    /// <param name="streamId">The unique identifier of the stream to be released.</param>
    protected abstract void StopStream(Guid streamId);
    /// <summary>
    /// Gets all available image streamers.
    /// </summary>
    protected abstract IEnumerable<IImageStreamer> GetImageStreamers();

    /// <summary>
    /// Selects a stream based on the specified tag, resolution, and streaming behaviour.
    /// </summary>
    protected abstract IImageStreamer? SelectStream(string tag, ImageResolution resolution, StreamSelectionBehaviour streamingBehaviour);

    /// <summary>
    /// Last effective task and resolution per tag (live or storage after retagging); read when live
    /// and storage requests are merged, and replayed by OnStreamsReady.
    /// </summary>
    private readonly ConcurrentDictionary<string, (StreamTask, ImageResolution)> _latestStreamTaskByTag = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageModuleBase"/> class.
    /// </summary>
    public ImageModuleBase()
    {
        // The manager gets this instance so it can read the current streaming mode on each call.
        _streamManager = new StreamManager(this);
    }

    public void PushImage(ByteString image, ImageCodecType codec, FrameType frameType, Guid streamId, DateTimeOffset imageTime)
    {
        // Frames that arrive after disposal are dropped silently.
        if (IsDisposed)
            return;

        // Under dynamic selection, StreamManager.IsActive ignores the id and is true whenever any
        // tag is registered, so frames are dropped only while no task is enabled; in the other
        // modes frames are not filtered here.
        if (StreamingBehaviour == PluginStreamingBehaviour.DynamicStreamSelection && !_streamManager.IsActive(streamId))
            return;

        // The receive time is stamped here at push time, next to the capture time that the caller
        // supplies.
        CreateAndPushCommandAsync(new ModuleCommandParams
        {
            ModuleId = (Uuid)ModuleId,
            ImageModuleCommandParam = new ImageModuleCommandParam
            {
                NewImageCommandParam = new NewImageCommandParams()
                {
                    Image = image,
                    PicDateTime = Timestamp.FromDateTimeOffset(imageTime),
                    ReceiveTimeUtc = Timestamp.FromDateTimeOffset(DateTimeOffset.UtcNow),
                    Codec = codec,
                    FrameType = frameType,
                    StreamId = (Uuid)streamId
                }
            },
        });
    }

    protected override void RegisterSubModules(IList<IBaseModule> modules)
    {
        // Every metadata sub-module is linked to this image module's id before the base
        // registration runs.
        foreach (var metadataModule in modules.OfType<IMetadataModule>())
        {
            metadataModule.LinkImageModule(ModuleId);
        }

        base.RegisterSubModules(modules);
    }

    protected override void OnDispose()
    {
        _streamManager.Dispose();
    }

    public PluginCommandReturnValue StartStream(StartImageStreamParams startImageStreamParams)
    {
        // Only a non-empty id reaches the hook, and never under dynamic selection, where
        // UpdateStreams starts streamers from settings; the reply is Success in every case,
        // including when nothing was started.
        if ((startImageStreamParams.StreamId?.GetValue() ?? Guid.Empty) != Guid.Empty &&
            StreamingBehaviour != PluginStreamingBehaviour.DynamicStreamSelection)
        {
            // Pass the Guid version of StreamId if available, otherwise Guid.Empty
            StartStream(startImageStreamParams.StreamId?.GetValue() ?? Guid.Empty); 
        }

        return new PluginCommandReturnValue() { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
    }

    public PluginCommandReturnValue StopStream(StopImageStreamParams stopImageStreamParams)
    {
        // Mirrors StartStream: an empty id or dynamic selection leaves streamers running, and
        // Success is still returned.
        if ((stopImageStreamParams.StreamId?.GetValue() ?? Guid.Empty) != Guid.Empty &&
            StreamingBehaviour != PluginStreamingBehaviour.DynamicStreamSelection)
        {
            // Pass the Guid version of StreamId if available, otherwise Guid.Empty
            StopStream(stopImageStreamParams.StreamId?.GetValue() ?? Guid.Empty); 
        }

        return new PluginCommandReturnValue() { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
    }

    public PluginCommandReturnValue ListImageStreams(ListImageStreamsParams listImageStreamsParams)
    {
        return new PluginCommandReturnValue()
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            ReturnValueListImageStreamInfo = ListImageStreams().Wrap()
        };
    }

    /// <summary>
    /// Asks each streamer for its info, in GetImageStreamers order.
    /// </summary>
    protected IEnumerable<ImageStreamInfo> ListImageStreams() => GetImageStreamers().Select(s => s.GetStreamInfo());

    /// <summary>
    /// Compares pixel areas only, so aspect ratio is ignored: 1280x720 and 960x960 both cover
    /// 921,600 pixels and have distance 0.
    /// </summary>
    private static double GetDistance(ImageResolution r1, ImageResolution r2)
        => Math.Abs(r1.Width * r1.Height - r2.Width * r2.Height);

    /// <summary>
    /// Picks the candidate whose area is closest to the request, with MinBy keeping the first on
    /// ties. It then overwrites the request's Width and Height with the winner's, so the caller
    /// continues with the snapped size. An empty set yields uint.MaxValue.
    /// </summary>
    private static uint GetNearestStream(ImageResolution requestedResolution, IEnumerable<KeyValuePair<uint, ImageResolution>> availableStreams)
    {
        if (availableStreams.Any())
        {
            var best = availableStreams.MinBy(x => GetDistance(x.Value, requestedResolution));

            requestedResolution.Width = best.Value.Width;
            requestedResolution.Height = best.Value.Height;

            return best.Key;
        }

        return uint.MaxValue;
    }

    /// <summary>
    /// Keys are streamer positions. With 0=1920x1080, 1=1280x720 and a 1600x900 request, only
    /// stream 0 is at least as large in both dimensions, so MatchingOrSmallerOrDefault picks 0;
    /// SmallerOrMatchingOrDefault keeps only stream 1; Default compares area distances (633,600
    /// against 518,400) and also picks 1.
    /// </summary>
    public static uint FindStreamWithBestResolution(ImageResolution requestedResolution,
       StreamSelectionBehaviour streamingBehaviour,
        Dictionary<uint, ImageResolution> availableResolutions)
    {
        // An empty table returns index 0, whereas an empty filtered set gives uint.MaxValue.
        if (availableResolutions.Count == 0)
        {
            return 0;
        }

        // Both filters are lazy LINQ queries: Any evaluates them once and GetNearestStream
        // evaluates them again.
        var matchingStreams = availableResolutions
            .Where(x => x.Value.Width >= requestedResolution.Width && x.Value.Height >= requestedResolution.Height);

        var lesseqStreams = availableResolutions
            .Where(x => x.Value.Width <= requestedResolution.Width && x.Value.Height <= requestedResolution.Height);

        switch (streamingBehaviour)
        {
            // The OrDefault cases fall back to all streams when their filter is empty; the two
            // cases without that suffix return uint.MaxValue instead.
            case StreamSelectionBehaviour.MatchingOrSmallerOrDefault:
                if (!matchingStreams.Any())
                {
                    return GetNearestStream(requestedResolution, availableResolutions);
                }

                return GetNearestStream(requestedResolution, matchingStreams);
            case StreamSelectionBehaviour.SmallerOrMatchingOrDefault:
                if (!lesseqStreams.Any())
                {
                    return GetNearestStream(requestedResolution, availableResolutions);
                }

                return GetNearestStream(requestedResolution, lesseqStreams);
            case StreamSelectionBehaviour.MatchingOrSmaller:
                return GetNearestStream(requestedResolution, matchingStreams);
            case StreamSelectionBehaviour.SmallerOrMatching:
                return GetNearestStream(requestedResolution, lesseqStreams);
            case StreamSelectionBehaviour.Default:
                return GetNearestStream(requestedResolution, availableResolutions);
            // An unknown behaviour selects nothing.
            default:
                return uint.MaxValue;
        }
    }

    private IImageStreamer? DynamicStreamSelection(ImageResolution requestedResolution, StreamSelectionBehaviour streamingBehaviour)
    {
        // The DSS table maps streamer positions to configured resolutions. Because
        // GetNearestStream snaps requestedResolution, the chosen streamer later receives its own
        // configured size.
        var nearestStream = FindStreamWithBestResolution(requestedResolution, streamingBehaviour, DSSSettings.RequestedStreams.ToDictionary(x => x.Key, x => x.Value.Resolution));
        var streams = GetImageStreamers();

        // uint.MaxValue, or any index past the streamer count, gives null, so no streamer is
        // enabled.
        return streams.Count() > nearestStream ? streams.ElementAt((int)nearestStream) : null;
    }

    public PluginCommandReturnValue HandleStreamTask(HandleStreamTaskParams handleStreamTaskParams)
    {
        // Order matters here. The storage-disable guard runs before the negative-size check so
        // that it can keep storage registered. Clamping runs before merging, so merged sizes come
        // from clamped requests. Caching runs before selection, so OnStreamsReady can replay the
        // same effective task.
        var streamTask = handleStreamTaskParams.StreamTask;
        var requestedResolution = handleStreamTaskParams.ImageResolution;

        var channelSettings = PluginSettings.GetChannelSettings(ModuleId);

        if (StreamingBehaviour == PluginStreamingBehaviour.Individually)
        {
            // Under Individually, a storage deactivation (width -1) is ignored while the cached
            // live entry has a width other than -1. A missing live entry yields a default tuple
            // whose Item2 is null, and the request goes on to be disabled.
            if (streamTask.StreamTag == "storage" &&
                requestedResolution.Width == -1)
            {
                _latestStreamTaskByTag.TryGetValue("live", out var cachedResolution);
                if (cachedResolution.Item2?.Width != null)
                {
                    if (cachedResolution.Item2.Width != -1)
                    {
                        return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
                    }
                }
            }
        }


        // Handle deactivated stream
        if (requestedResolution.Width < 0 || requestedResolution.Height < 0)
        {
            // Disabling removes only this tag's registration; the streamer stops only if no other
            // tag still uses it, and this tag's cached entry is left unchanged.
            _streamManager.DisableStream(streamTask.StreamTag);
            return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
        }

        // A zero size becomes 1 before merging and caching; for example, 0x480 becomes 1x480.
        requestedResolution.Width = Math.Max(1, requestedResolution.Width);
        requestedResolution.Height = Math.Max(1, requestedResolution.Height);

        if (StreamingBehaviour == PluginStreamingBehaviour.Individually)
        {
            // Merging applies only when this module has channel settings; without them, tasks pass
            // through under their own tag.
            if (channelSettings != null)
            {
                PluginMergeBehaviour mergeBehaviour = channelSettings.MergeBehaviour;

                switch (mergeBehaviour)
                {
                    // IgnoreStorage drops storage requests here. Live requests continue unchanged.
                    case PluginMergeBehaviour.IgnoreStorage:
                        if (streamTask.StreamTag == "storage")
                        {
                            return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
                        }
                        break;
                    case PluginMergeBehaviour.IgnoreAndDowngrade:
                        if (streamTask.StreamTag == "storage")
                        {
                            return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
                        }
                        else if (streamTask.StreamTag == "live")
                        {
                            // Under IgnoreAndDowngrade, live requests are served and cached under
                            // the storage tag, on a copy, so the host's request keeps its tag.
                            // Direct storage requests are dropped.
                            streamTask = new StreamTask(streamTask) { StreamTag = "storage" };
                        }
                        break;
                    // All three merge modes turn every request, live or storage, into a storage
                    // task. The current request replaces its own tag's cached pair before the
                    // pairs are combined.
                    case PluginMergeBehaviour.MergeBothStreams:
                    case PluginMergeBehaviour.MergeBothStreamsWithDistance:
                    case PluginMergeBehaviour.MergeBothStreamIgnoreStorageSettings:
                        {
                            // Working on copies leaves the host's task and resolution untouched.
                            // If only one tag has a cached pair, the copies carry the current
                            // request's values unchanged.
                            var storageStreamTask = new StreamTask(streamTask);
                            storageStreamTask.StreamTag = "storage";
                            var storageRequestResolution = new ImageResolution(requestedResolution);

                            _latestStreamTaskByTag.TryGetValue("live", out var liveStreamTaskResult);
                            _latestStreamTaskByTag.TryGetValue("storage", out var storageStreamTaskResult);

                            if (streamTask.StreamTag == "storage")
                            {
                                storageStreamTaskResult = (streamTask, requestedResolution);
                            }
                            else
                            {
                                liveStreamTaskResult = (streamTask, requestedResolution);
                                // The live request keeps its own entry, so a later storage task
                                // merges with it.
                                _latestStreamTaskByTag["live"] = liveStreamTaskResult;
                            }

                            var (liveStreamTask, liveImageResolution) = liveStreamTaskResult;
                            var (storageStreamTask2, storageImageResolution) = storageStreamTaskResult;

                            // A missing tag yields a default tuple with both items null, so a pair
                            // must be cached under each tag before any merge happens.
                            if ((liveStreamTask != null || liveImageResolution != null) &&
                                (storageStreamTask2 != null || storageImageResolution != null))
                            {
                                // Example: live 1920x1080 every 100 ms at quality 3 and storage
                                // 640x480 every 500 ms at quality 1 merge to 1920x1080, 100 ms,
                                // quality 3. When the areas are equal, the storage resolution is
                                // kept.
                                if (channelSettings.MergeBehaviour == PluginMergeBehaviour.MergeBothStreams)
                                {
                                    storageStreamTask.FrameDistanceInMilliseconds = Math.Min(liveStreamTaskResult.Item1.FrameDistanceInMilliseconds, storageStreamTaskResult.Item1.FrameDistanceInMilliseconds);
                                    storageStreamTask.QualityLevel = Math.Max(liveStreamTaskResult.Item1.QualityLevel, storageStreamTaskResult.Item1.QualityLevel);
                                    storageRequestResolution = liveStreamTaskResult.Item2.Width * liveStreamTaskResult.Item2.Height > storageStreamTaskResult.Item2.Width * storageStreamTaskResult.Item2.Height ? liveStreamTaskResult.Item2 : storageStreamTaskResult.Item2;
                                }
                                else if (channelSettings.MergeBehaviour == PluginMergeBehaviour.MergeBothStreamsWithDistance)
                                {
                                    // The same inputs give 640x480, 500 ms, quality 1: the
                                    // sparser, lower-quality and smaller side wins each field.
                                    // Equal areas again keep the storage resolution.
                                    storageStreamTask.FrameDistanceInMilliseconds = Math.Max(liveStreamTaskResult.Item1.FrameDistanceInMilliseconds, storageStreamTaskResult.Item1.FrameDistanceInMilliseconds);
                                    storageStreamTask.QualityLevel = Math.Min(liveStreamTaskResult.Item1.QualityLevel, storageStreamTaskResult.Item1.QualityLevel);
                                    storageRequestResolution = liveStreamTaskResult.Item2.Width * liveStreamTaskResult.Item2.Height < storageStreamTaskResult.Item2.Width * storageStreamTaskResult.Item2.Height ? liveStreamTaskResult.Item2 : storageStreamTaskResult.Item2;
                                }
                                else if (channelSettings.MergeBehaviour == PluginMergeBehaviour.MergeBothStreamIgnoreStorageSettings)
                                {
                                    // Only the frame interval is merged (100 ms in the example);
                                    // quality and resolution are taken from the storage entry as
                                    // they are.
                                    storageStreamTask.FrameDistanceInMilliseconds = Math.Min(liveStreamTaskResult.Item1.FrameDistanceInMilliseconds, storageStreamTaskResult.Item1.FrameDistanceInMilliseconds);
                                    storageStreamTask.QualityLevel = storageStreamTaskResult.Item1.QualityLevel;
                                    storageRequestResolution = storageStreamTaskResult.Item2;
                                }
                            }

                            streamTask = storageStreamTask;
                            requestedResolution = storageRequestResolution;
                            break;
                        }
                }
            }
        }

        var streamTaskValue = (streamTask, requestedResolution);
        // The cache is keyed by the effective tag, so after a merge the result is stored as
        // "storage" (a merged live request is also kept under "live").
        _latestStreamTaskByTag.AddOrUpdate(streamTask.StreamTag, streamTaskValue, (k, v) => streamTaskValue);

        // The host's original tag is passed along, so the reply names the tag the host asked about
        // even after retagging to storage.
        HandleStreamTask(streamTask, requestedResolution, handleStreamTaskParams.StreamTask.StreamTag);

        return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success };
    }

    /// <summary>
    /// Picks a streamer, answers the host, forwards the task and registers the streamer under the
    /// effective tag. In Individually or merged mode the abstract SelectStream decides; under DSS
    /// the nearest configured resolution decides.
    /// </summary>
    private void HandleStreamTask(StreamTask effectiveStreamTask, ImageResolution requestedResolution, string originalStreamTag)
    {
        // Select the matching image stream
        var stream = StreamingBehaviour == PluginStreamingBehaviour.DynamicStreamSelection ?
            DynamicStreamSelection(requestedResolution, effectiveStreamTask.StreamSelectionBehaviour) :
            SelectStream(effectiveStreamTask.StreamTag, requestedResolution, effectiveStreamTask.StreamSelectionBehaviour);

        // If we found a match, enable it
        if (stream != null)
        {
            // The reply goes out before the streamer receives the task and before EnableStream
            // starts it. Enabling replaces any different streamer held for this tag.
            RespondStreamTaskAsync(originalStreamTag, stream.Id);
            stream.HandleStreamTask(effectiveStreamTask, requestedResolution);

            _streamManager.EnableStream(effectiveStreamTask.StreamTag, stream);
        }
        else
        {
            // An empty id tells the host that no streamer matched; the tag's previous registration
            // stays in place.
            RespondStreamTaskAsync(originalStreamTag, Guid.Empty);
            return;
        }
    }

    private void RespondStreamTaskAsync(string tag, Guid id)
    {
        // Under dynamic selection no per-task reply is sent; UpdateStreams publishes the stream
        // ids instead.
        if (StreamingBehaviour == PluginStreamingBehaviour.DynamicStreamSelection)
        {
            return;
        }

        CreateAndSendCommandAsync(new ModuleCommandParams
        {
            ModuleId = (Uuid)ModuleId,
            ImageModuleCommandParam = new ImageModuleCommandParam
            {
                StreamTaskResponseParams = new StreamTaskResponseParams
                {
                    StreamTag = tag,
                    StreamId = (Uuid)id
                }
            }
        });
    }

    private void PublishImageStreams(IEnumerable<IImageStreamer>? imageStreams)
    {
        var publishImageStreamsParams = new PublishImageStreamsParams();
        // Ids are listed in GetImageStreamers order, the same positions the DSS table uses as
        // keys.
        publishImageStreamsParams.StreamIds.AddRange(imageStreams.Select(s => (Uuid)s.Id));

        CreateAndSendCommandAsync(new ModuleCommandParams
        {
            ModuleId = (Uuid)ModuleId,
            ImageModuleCommandParam = new ImageModuleCommandParam
            {
                PublishImageStreamParams = publishImageStreamsParams
            }
        });
    }

    /// <summary>
    /// Called by a derived class once its streamers exist. Replayed tasks use their cached
    /// effective tag for both selection and reply, so a merged task cached under storage is
    /// answered as storage.
    /// </summary>
    protected void OnStreamsReady()
    {
        UpdateStreams();

        foreach (var kvp in _latestStreamTaskByTag.Values)
        {
            HandleStreamTask(kvp.Item1, kvp.Item2, kvp.Item1.StreamTag);
        }

        // legacy semantics is to automatically start storage when live is started
        if (StreamingBehaviour == PluginStreamingBehaviour.Individually)
        {
            // The storage streamer is picked with a default resolution and reported under the live
            // tag; it is not enabled here.
            var storageTask = SelectStream("storage", new ImageResolution(), StreamSelectionBehaviour.SmallerOrMatchingOrDefault);
            if (storageTask != null)
            {
                RespondStreamTaskAsync("live", storageTask.Id);
            }
        }
    }

    /// <summary>
    /// Reapplies the stream configuration whenever plugin settings change.
    /// </summary>
    protected override void OnSettingsChangedBase()
    {
        UpdateStreams();
    }

    private void UpdateStreams()
    {
        // Under DSS, every streamer whose position has an entry in RequestedStreams is resized and
        // started, and the ids of all streamers are published, including unconfigured ones.
        // Streamers without an entry are left as they are.
        if (StreamingBehaviour == PluginStreamingBehaviour.DynamicStreamSelection)
        {
            var streams = GetImageStreamers();
            for (uint i = 0; i < streams.Count(); i++)
            {
                var s = streams.ElementAt((int)i);
                if (DSSSettings.RequestedStreams.TryGetValue(i, out var stream))
                {
                    s.UpdateImageResolution(stream.Resolution);
                    s.StartStream();
                }
            }

            PublishImageStreams(streams);
        }
        else
        {
            // Outside DSS, streamers not registered under any tag are stopped.
            foreach (var stream in GetImageStreamers())
            {
                if (!_streamManager.IsActive(stream.Id))
                {
                    stream.StopStream();
                }
            }
        }
    }

    public override Type GetModuleInterfaceType()
    {
        return typeof(IImageModule);
    }

    public IStreamSettings GetStreamSettings(string tag)
    {
        // SingleOrDefault throws if more than one channel names this module as its image module.
        var settings = this.PluginSettings.ChannelSettings.Values.SingleOrDefault(c => c.ImageModuleId == ModuleId);
        // Live settings are returned only in MergedStreams mode for the live tag; every other case
        // gets storage settings. A missing entry or null settings yield a new StreamSettings.
        return (settings != null && settings.StreamingBehaviour == PluginStreamingBehaviour.MergedStreams && tag == "live" ? settings?.LiveStreamSettings : settings?.StorageStreamSettings) ?? new StreamSettings();
    }

    /// <summary>
    /// Sent through CreateAndPushCommandAsync, the same call PushImage uses, rather than
    /// CreateAndSendCommandAsync.
    /// </summary>
    public void ReportSyncState(SyncState state)
    {
        CreateAndPushCommandAsync(new ModuleCommandParams()
        {
            ModuleId = (Uuid)ModuleId,
            BaseModuleCommandParam = new BaseModuleCommandParam()
            {
                ReportSyncStateParams = new ReportSyncStateParams()
                {
                    State = state
                }
            }
        });
    }
}
