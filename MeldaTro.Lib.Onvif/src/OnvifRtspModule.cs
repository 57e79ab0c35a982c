/*
 * Finds the media profiles of one video source on an ONVIF camera and keeps one RTSP streamer per
 * profile in a shared dictionary. OnRuntimeDataReady cancels any earlier pass and starts
 * InitializeStreamers in the background. Under a semaphore, InitializeStreamers retries every ten
 * seconds until a pass completes, taking either the Media2 path, which can also create missing
 * profiles, or the Profile S path. Either path rebuilds the streamers only when the profile
 * tokens, codecs, streamer count or head have changed, and tags each streamer by its position.
 * Afterwards the PTZ and metadata submodules get their profiles, and the same dictionary serves
 * starting, stopping, selecting and disposing streams.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using PluginLoader;
using PluginLoader.Enums;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk.Modules;
using ServiceReference1;

namespace MeldaTro.Lib.Onvif;

/// <summary>
/// ONVIF rtsp module.
/// </summary>
/// <typeparam name="TSettings">The type of the settings.</typeparam>
/// <seealso cref="MeldaTro.Sdk.Modules.ImageModuleBase" />
/// <seealso cref="IOnvifModule" />
public class OnvifRtspModule<TSettings> : ImageModuleBase, IOnvifModule where TSettings : OnvifIndividualSettingsBase
{
    /// <summary>
    /// Volatile so that a value set on one thread is seen by the background initialization pass,
    /// which reads it without a lock.
    /// </summary>
    private volatile OnvifRuntimeData? _runtimeData;

    /// <summary>
    /// Gets or sets the runtime data.
    /// </summary>
    /// <value>
    /// The runtime data.
    /// </value>
    public OnvifRuntimeData? RuntimeData
    {
        get => _runtimeData;
        set => _runtimeData = value; // Do not re-initialize
    }

    #region Fields

    /// <summary>
    /// Replaced on every OnRuntimeDataReady call; its token belongs to the one initialization pass
    /// that is currently wanted.
    /// </summary>
    private CancellationTokenSource _connectionSource = new();
    /// <summary>
    /// Lets only one InitializeStreamers loop run at a time, so a new pass waits until the
    /// cancelled one has left its loop.
    /// </summary>
    private readonly SemaphoreSlim _initializeStreamersSemaphore = new(1, 1);
    /// <summary>
    /// Keyed by the streamer's own Id, which is the Guid used by StartStream, StopStream and
    /// GetImageStreamers.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, StreamerRecord> _streamers;
    private bool _disposed;
    /// <summary>
    /// Profile S profiles used for the last rebuild; their token order is compared to decide
    /// whether the streamers must be rebuilt.
    /// </summary>
    private ServiceReference1.Profile[] _profiles = [];
    /// <summary>
    /// Media2 profiles used for the last rebuild; null until the first Media2 rebuild, which the
    /// null-versus-non-null diff rule relies on.
    /// </summary>
    private ServiceReference1.MediaProfile[]? _profiles2;
    /// <summary>
    /// Last seen codec of the "live" stream settings; a change forces a rebuild even when the
    /// profiles are unchanged.
    /// </summary>
    private PluginVideoCodec? _videoCodecLive;
    private PluginVideoCodec? _videoCodecStorage;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="OnvifRtspModule{TSettings}"/> class.
    /// </summary>
    public OnvifRtspModule()
    {
        _streamers = [];
    }

    #region Private Methods

    /// <summary>
    /// Profile S path: resolves the head, filters the camera's profiles for that head and rebuilds
    /// the streamers when needed.
    /// </summary>
    private async Task HandleMediaClient(MediaClient media, TSettings individualSettings, CancellationToken token)
    {
        var ret = await media.GetVideoSourcesAsync();
        // SingleOrDefault throws when more than one channel points at this module; the exception
        // reaches InitializeStreamers, which marks the pass failed and retries.
        var config = PluginSettings.ChannelSettings.Values.SingleOrDefault(c => c.ImageModuleId == ModuleId);
        // A missing channel or a negative HeadId both fall back to the per-device
        // FallbackVideoSourceIndex.
        var selectedVideoSourceIndex = config?.HeadId ?? -1;
        if (selectedVideoSourceIndex < 0)
        {
            selectedVideoSourceIndex = individualSettings.FallbackVideoSourceIndex;
            Logger.LogWarning(
                $"RTSP: Using fallback video source index '{individualSettings.FallbackVideoSourceIndex}' for module/channel '{ModuleId}'.");
        }

        // An index past the end leaves the existing streamers untouched and returns normally, so
        // the caller still goes on to report the streams ready.
        if (ret.VideoSources.Length <= selectedVideoSourceIndex)
        {
            Logger.LogError(
                $"RTSP: Configured to use head {selectedVideoSourceIndex} but there are only {ret.VideoSources.Length} video sources.");
            return;
        }

        var selectedVideoSource = ret.VideoSources[selectedVideoSourceIndex];
        var ret2 = await media.GetProfilesAsync();
        if (ret2.Profiles.Length == 0)
        {
            Logger.LogError("RTSP: Empty profile list returned from ONVIF.");
            return;
        }

        // Keeps only the profiles bound to the selected source that have a video encoder, since a
        // streamer needs one.
        var profiles = ret2.Profiles.Where(p => p.VideoSourceConfiguration?.SourceToken
                                                == selectedVideoSource.token)
            .Where(p => p.VideoEncoderConfiguration is not null).ToArray();

        // Compares tokens in order, so the same profiles in a different order also count as a
        // change, because position decides each tag.
        var diff = !profiles.Select(x => x.token).SequenceEqual(_profiles.Select(x => x.token));

        // The lock makes the check and the rebuild a single step against other passes that rebuild
        // the same dictionary.
        lock (_streamers)
        {
            if (token.IsCancellationRequested || RuntimeData is null) return;

            // Only a pass that was not cancelled updates the cached live and storage codecs, so a
            // codec change still counts for the pass that rebuilds the streamers.
            var diff2 = RefreshVideoCodec();

            // Maps both the source token and the profile token to this module; TryAdd keeps
            // whichever module registered a key first.
            foreach (var profile in profiles!)
            {
                var sourceToken = profile.VideoSourceConfiguration!.SourceToken;
                RuntimeData.VideoSourceToModuleId.TryAdd(sourceToken, ModuleId);
                RuntimeData.VideoSourceToModuleId.TryAdd(profile.token, ModuleId);
            }

            // Rebuilds when the tokens or codecs changed, the count differs, or any streamer was
            // built for another head. For example, with 3 profiles and 2 streamers left after a
            // StopStream, the counts differ and all three are recreated.
            if (!(diff || diff2)
                && _streamers.Count == profiles.Length
                && _streamers.All(s => s.Value.HeadId == selectedVideoSourceIndex)) return;

            _profiles = profiles;

            // Disposes and removes every old streamer before new ones are added, so the dictionary
            // never mixes old and new profiles.
            ResetStreamers();

            var i = 0;
            foreach (var profile in profiles)
            {
                // First throws when there is no metadata submodule, and the outer catch then turns
                // the pass into a retry.
                var module = SubModules.OfType<OnvifMetadataModule>().First();
                var id = Guid.NewGuid();
                // Position decides the tag: index 0 is "storage", 1 is "live", and index 2 becomes
                // "n_2".
                var tag = i switch
                {
                    0 => "storage",
                    1 => "live",
                    _ => $"n_{i}"
                };
                var streamer = new OnvifMediaRtspStreamer(this, module, id, tag, profile, (uint)i);
                _streamers.TryAdd(
                    streamer.Id,
                    new StreamerRecord(streamer, profile, null, selectedVideoSourceIndex)
                );
                Logger.LogDebug(
                    $"RTSP: Added streamer for profile {profile.Name} on head {selectedVideoSourceIndex}.");
                i++;
            }
        }
    }

    /// <summary>
    /// Media2 path: like the Profile S path, but it can first create missing profiles and add
    /// encoders, then reads the profiles again.
    /// </summary>
    private async Task HandleMedia2Client(
        Media2Client media2,
        MediaClient media,
        TSettings individualSettings,
        CancellationToken token
    )
    {
        var ret = await media.GetVideoSourcesAsync();
        var config = PluginSettings.ChannelSettings.Values.SingleOrDefault(c => c.ImageModuleId == ModuleId);
        var selectedVideoSourceIndex = config?.HeadId ?? -1;
        if (selectedVideoSourceIndex < 0)
        {
            selectedVideoSourceIndex = individualSettings.FallbackVideoSourceIndex;
            Logger.LogWarning(
                $"RTSP: Using fallback video source index '{individualSettings.FallbackVideoSourceIndex}' for module/channel '{ModuleId}'.");
        }

        if (ret.VideoSources.Length <= selectedVideoSourceIndex)
        {
            Logger.LogError(
                $"RTSP: Configured to use head {selectedVideoSourceIndex} but there are only {ret.VideoSources.Length} video sources.");
            return;
        }

        var selectedVideoSource = ret.VideoSources[selectedVideoSourceIndex];
        // Asks for every configuration type so that VideoSource, PTZ and Metadata configurations
        // are filled in for later filtering.
        var ret2 = media2 is null ? null : await media2.GetProfilesAsync(null, ["All"]);
        if (ret2 is not null && ret2.Profiles.Length == 0)
        {
            Logger.LogError("RTSP: Empty profile list returned from ONVIF.");
            return;
        }

        var mediaProfiles = ret2?.Profiles?.Where(p => p.Configurations?.VideoSource?.SourceToken
                                                       == selectedVideoSource.token).ToArray();

        // Profile creation can change the camera's list, so the profiles are fetched again below,
        // and only that second list is used.
        await EnsureRequiredProfiles(media2, selectedVideoSource, mediaProfiles, token);

        if (media2 is not null)
        {
            var ret3 = await media2.GetProfilesAsync(null, ["All"]);
            mediaProfiles = ret3?.Profiles?.Where(p => p.Configurations?.VideoSource?.SourceToken
                                                       == selectedVideoSource.token).ToArray();
        }

        // When both lists exist, tokens are compared in order; otherwise it is a change only when
        // exactly one of them is null.
        var diff = mediaProfiles is not null && _profiles2 is not null
            ? !mediaProfiles.Select(x => x.token).SequenceEqual(_profiles2.Select(x => x.token))
            : (mediaProfiles is null) != (_profiles2 is null);

        lock (_streamers)
        {
            // A null profile list stops here without touching the streamers, unlike the empty-list
            // case above, which returns before this point.
            if (token.IsCancellationRequested || RuntimeData is null || mediaProfiles is null) return;

            var diff2 = RefreshVideoCodec();

            foreach (var profile in mediaProfiles)
            {
                var sourceToken = profile.Configurations!.VideoSource!.SourceToken!;
                RuntimeData.VideoSourceToModuleId.TryAdd(sourceToken, ModuleId);
                RuntimeData.VideoSourceToModuleId.TryAdd(profile.token, ModuleId);
            }

            if (!diff
                && !diff2
                && _streamers.Count == mediaProfiles.Length
                && _streamers.All(s => s.Value.HeadId == selectedVideoSourceIndex)) return;

            _profiles2 = mediaProfiles;

            ResetStreamers();

            var mediaProfileList = mediaProfiles.ToList() ?? [];
            var i = 0;
            foreach (var mediaProfile in mediaProfiles)
            {
                // Pairs each profile with the same entry by token and removes it, so duplicate
                // tokens pair with distinct list entries in order.
                var profile = mediaProfileList.FirstOrDefault(p => p.token == mediaProfile.token)
                              ?? mediaProfileList.FirstOrDefault();
                mediaProfileList.Remove(profile!);

                var module = SubModules.OfType<OnvifMetadataModule>().First();
                var id = Guid.NewGuid();
                var tag = i switch
                {
                    0 => "storage",
                    1 => "live",
                    _ => $"n_{i}"
                };
                var streamer = new OnvifMedia2RtspStreamer(this, module, id, tag, mediaProfile, (uint)i);
                _streamers.TryAdd(
                    streamer.Id,
                    new StreamerRecord(streamer, null, profile, selectedVideoSourceIndex)
                );
                Logger.LogDebug(
                    $"RTSP: Added streamer for profile {mediaProfile.Name} on head {selectedVideoSourceIndex}.");
                i++;
            }
        }
    }

    /// <summary>
    /// Runs until one pass succeeds or the token is cancelled; any failure resets the streamers and
    /// waits ten seconds before the next try.
    /// </summary>
    private async Task InitializeStreamers(CancellationToken token)
    {
        // Waiting here with the token means that a pass which is replaced while it waits never
        // enters the loop.
        await _initializeStreamersSemaphore.WaitAsync(token);
        try
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var individualSettings = PluginSettings.DeviceSettings.IndividualSettings as TSettings
                                             ?? throw new Exception($"Could not get or cast {typeof(TSettings)}.");

                    var media = await RuntimeData!.Helper.GetRequiredCachedClientAsync<MediaClient>();

                    Media2Client? media2 = null;
                    try
                    {
                        // A NotSupportedException means there is no Media2 service, so media2
                        // stays null and the Profile S path is taken.
                        media2 = await RuntimeData.Helper.GetCachedClientAsync<Media2Client>();
                    }
                    catch (NotSupportedException)
                    {
                        Logger.LogInformation("RTSP: Camera {Host} does not support H.265",
                            PluginSettings.DeviceSettings.ConnectionSettings.Host);
                    }

                    // ForceProfileS takes the Profile S path even when Media2 is available.
                    if (media2 is null || individualSettings.ForceProfileS)
                    {
                        await HandleMediaClient(media, individualSettings, token);
                    }
                    else
                    {
                        await HandleMedia2Client(media2, media, individualSettings, token);
                    }

                    // Ordered by camera profile index, so each FirstOrDefault below picks the
                    // lowest-indexed streamer that has the wanted configuration.
                    var pairs = _streamers.Where(x => x.Value?.Streamer is not null)
                        .OrderBy(x => x.Value.Streamer!.CameraProfileIndex);

                    // sub modules
                    var ptzModule = SubModules.OfType<OnvifPtzModule<TSettings>>().FirstOrDefault();
                    if (ptzModule is not null)
                    {
                        // With no match, FirstOrDefault yields a default pair whose Value is null,
                        // so the submodule gets a null profile.
                        ptzModule.Profile = pairs.FirstOrDefault(x => x.Value?.Profile?.PTZConfiguration is not null)
                            .Value?.Profile;
                        ptzModule.Profile2 = pairs
                            .FirstOrDefault(x => x.Value?.Profile2?.Configurations?.PTZ is not null).Value?.Profile2;
                        ptzModule.OnRuntimeDataReady();
                    }

                    var metaDataModule = SubModules.OfType<OnvifMetadataModule>().FirstOrDefault();
                    if (metaDataModule is not null)
                    {
                        metaDataModule.Profile = pairs
                            .FirstOrDefault(x => x.Value?.Profile?.MetadataConfiguration is not null).Value?.Profile;
                        metaDataModule.Profile2 = pairs
                            .FirstOrDefault(x => x.Value?.Profile2?.Configurations?.Metadata is not null).Value
                            ?.Profile2;
                        // Metadata uses the "storage" stream settings, the same tag given to the
                        // streamer at index 0.
                        metaDataModule.StreamSettings = GetStreamSettings("storage");
                        metaDataModule.VideoId = ModuleId;
                        metaDataModule.OnRuntimeDataReady();
                    }

                    OnStreamsReady();

                    ReportSyncState(SyncState.Detected);
                    return;
                }
                catch (System.ServiceModel.CommunicationException e)
                {
                    ReportSyncState(SyncState.Failed);
                    Logger.LogWarning("RTSP: {message}", e.Message);
                    // Dropping the streamers after a failure keeps half-built ones from being
                    // served, and the next pass rebuilds them from scratch.
                    ResetStreamers();
                }
                catch (Exception e)
                {
                    ReportSyncState(SyncState.Failed);
                    Logger.LogWarning(
                        "RTSP: Exception in OnvifRtspModule.OnRuntimeDataReady {mid} : {e}", ModuleId, e);
                    ResetStreamers();
                }

                // Cancellation during this delay throws, which ends the loop; the finally block
                // still releases the semaphore.
                await Task.Delay(TimeSpan.FromSeconds(10), token);
            }
        }
        finally
        {
            _initializeStreamersSemaphore.Release();
        }
    }

    /// <summary>
    /// TryRemove per key skips entries already removed elsewhere, such as by StopStream, so each
    /// streamer is disposed once.
    /// </summary>
    private void ResetStreamers()
    {
        foreach (var id in _streamers.Keys)
        {
            if (!_streamers.TryRemove(id, out var record)) continue;
            if (record.Streamer is IDisposable disposable) disposable.Dispose();
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Called when the runtime data has been assigned to this object.
    /// </summary>
    public void OnRuntimeDataReady()
    {
        // After disposal no new pass is started, so streamers cannot be rebuilt on a disposed
        // module.
        if (_disposed) return;
        if (RuntimeData is null)
        {
            Logger.LogWarning(
                $"{nameof(RuntimeData)} is still null after OnRuntimeDataReady() is called.");
            return;
        }

        lock (_connectionSource)
        {
            // Cancelling the old token stops the previous pass at its next check or delay before
            // the replacement starts.
            _connectionSource.Cancel();
            _connectionSource = new CancellationTokenSource();
            var token = _connectionSource.Token;
            // Not awaited; the pass runs in the background and reports its result through the sync
            // state.
            _ = InitializeStreamers(token);
        }
    }

    /// <summary>
    /// Returns true when either codec differs from the cached value and stores the new values, so a
    /// second call with unchanged settings returns false. On the first call the cache is null, so
    /// any non-null codec counts as a change.
    /// </summary>
    private bool RefreshVideoCodec()
    {
        var live = GetStreamSettings("live").VideoCodec;
        var storage = GetStreamSettings("storage").VideoCodec;
        var diff = _videoCodecLive != live || _videoCodecStorage != storage;
        _videoCodecLive = live;
        _videoCodecStorage = storage;
        return diff;
    }

    /// <summary>
    /// Called after any changes have been made from the PluginSettings.
    /// </summary>
    public void OnAfterSettingsChanged()
    {
        // ToList takes a snapshot, so a streamer removed during the loop does not break the
        // enumeration.
        _streamers.ToList().ForEach(stream => stream.Value.Streamer!.OnSettingsChanged());
    }

    /// <inheritdoc />
    protected override void OnDispose()
    {
        // Set first so that an OnRuntimeDataReady arriving during disposal returns early and does
        // not start a new pass.
        _disposed = true;
        // Stops a running initialization pass so that it does not add streamers after they are
        // removed below.
        _connectionSource.Cancel();
        foreach (var id in _streamers.Keys)
        {
            if (!_streamers.TryRemove(id, out var record)) continue;
            if (record.Streamer is IDisposable disposable) disposable.Dispose();
        }
    }


    /// <inheritdoc />
    protected override void StartStream(Guid streamId)
    {
        // Guid.Empty is rejected before the lookup, because no streamer is stored under it.
        if (streamId == Guid.Empty)
        {
            Logger.LogWarning("Not starting stream with empty Guid.");
            return;
        }

        if (_streamers.TryGetValue(streamId, out var record))
        {
            Logger.LogTrace($"Starting stream {streamId}.");
            record.Streamer!.StartStream();
        }
        else
        {
            Logger.LogWarning($"Could not find stream {streamId} to start.");
        }
    }

    /// <inheritdoc />
    protected override void StopStream(Guid streamId)
    {
        if (streamId == Guid.Empty)
        {
            Logger.LogWarning("Not stopping stream with empty Guid.");
            return;
        }

        Logger.LogTrace($"Stopping stream {streamId}.");

        // A stopped streamer is removed from the dictionary, so StartStream cannot find its Id
        // again until the streamers are rebuilt.
        if (_streamers.TryRemove(streamId, out var record))
        {
            if (record.Streamer is IDisposable disposable)
            {
                disposable.Dispose();
                return;
            }

            Logger.LogWarning($"Could not remove (and stop) stream {streamId}.");
        }
    }

    /// <inheritdoc />
    protected override IEnumerable<IImageStreamer> GetImageStreamers()
    {
        // Ordered by camera profile index, so the order follows the creation order, with storage
        // first and then live.
        return _streamers.Values.Select(s => s.Streamer!).OrderBy(s => s.CameraProfileIndex);
    }

    /// <inheritdoc />
    protected override IImageStreamer? SelectStream(string tag, ImageResolution resolution,
        StreamSelectionBehaviour streamingBehaviour)
    {
        // Resolution and behaviour are not used for the choice; only the tag and the channel's
        // streaming behaviour decide.
        var value = SelectStream(tag);
        if (value is null)
        {
            Logger.LogWarning("No streamer found for tag \"{tag}\"", tag);
        }

        return value;
    }

    /// <summary>
    /// Matches on the exact tag and returns null when no streamer has it.
    /// </summary>
    private IImageStreamer? SelectStream(string tag)
    {
        var channelSettings = PluginSettings.ChannelSettings.Values.SingleOrDefault(c => c.ImageModuleId == ModuleId);
        // In LowLatency mode, or for the "simulator" tag, the storage streamer is always returned;
        // for example, a request for "live" in LowLatency gets the storage streamer.
        if (channelSettings?.StreamingBehaviour == PluginStreamingBehaviour.LowLatency || tag == "simulator")
        {
            return _streamers.FirstOrDefault(x => x.Value.Streamer!.Tag == "storage").Value?.Streamer;
        }

        return _streamers.FirstOrDefault(x => x.Value.Streamer!.Tag == tag).Value?.Streamer;
    }

    public ILogger GetLogger() => this.Logger;

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates missing stream profiles for the source and makes sure existing ones have a video
    /// encoder; failures are only logged, so the caller carries on with whatever profiles exist.
    /// </summary>
    private async Task EnsureRequiredProfiles(Media2Client? media2, VideoSource selectedVideoSource,
        ServiceReference1.MediaProfile[]? existingProfiles, CancellationToken token)
    {
        if (media2 is null || RuntimeData?.Helper is null)
        {
            return;
        }

        var config = PluginSettings.ChannelSettings.Values.SingleOrDefault(c => c.ImageModuleId == ModuleId);
        if (config is null)
        {
            return;
        }

        // Sets the number of stream profiles per behaviour: LowLatency 1, HighQuality 2,
        // DualStream 4, and any other value 1.
        var requiredStreamProfiles = config.StreamingBehaviour switch
        {
            PluginStreamingBehaviour.LowLatency => 1,
            PluginStreamingBehaviour.HighQuality => 2,
            PluginStreamingBehaviour.DualStream => 4,
            _ => 1
        };

        // The snapshot profile shows up only in this total and the log below; the creation loop
        // aims at the stream count alone.
        var requiredTotalProfiles = requiredStreamProfiles + 1; // +1 for snapshot profile
        var currentProfileCount = existingProfiles?.Length ?? 0;

        Logger.LogInformation(
            $"RTSP: Video source '{selectedVideoSource.token}' has {currentProfileCount} profiles, requires {requiredTotalProfiles} (streaming: {requiredStreamProfiles}, snapshot: 1)");

        // Create missing stream profiles
        for (var i = currentProfileCount; i < requiredStreamProfiles; i++)
        {
            try
            {
                var profileName = $"Stream_{selectedVideoSource.token}_{i + 1}";
                var result = await RuntimeData.Helper.CreateProfile(profileName, selectedVideoSource.token);
                if (result.Success)
                {
                    Logger.LogInformation(
                        $"RTSP: Created stream profile '{profileName}' with token '{result.ProfileToken}' for video source '{selectedVideoSource.token}'");
                    if (result.ProfileToken is not null)
                    {
                        // Ensure the new profile has a video encoder configuration for video capture
                        var encoderSuccess = await RuntimeData.Helper.EnsureVideoEncoderConfiguration(result.ProfileToken, true);
                        if (encoderSuccess)
                        {
                            Logger.LogInformation(
                                $"RTSP: Ensured video encoder configuration for new stream profile '{profileName}' with token '{result.ProfileToken}'");
                        }
                        else
                        {
                            Logger.LogWarning(
                                $"RTSP: Failed to ensure video encoder configuration for new stream profile '{profileName}' with token '{result.ProfileToken}'");
                        }
                    }
                }
                else
                {
                    Logger.LogWarning(
                        $"RTSP: Failed to create stream profile '{profileName}' for video source '{selectedVideoSource.token}': {result.ErrorMessage}");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex,
                    $"RTSP: Exception creating stream profile {i + 1} for video source '{selectedVideoSource.token}'");
            }
        }

        // Ensure existing profiles have video encoder configurations
        if (existingProfiles is not null && existingProfiles.Length > 0)
        {
            Logger.LogInformation(
                $"RTSP: Ensuring video encoder configurations for {existingProfiles.Length} existing profiles");

            foreach (var profile in existingProfiles)
            {
                // Skips null profiles or tokens, because the encoder call needs a token.
                if (profile?.token is null) continue;

                // Check if profile already has video encoder configuration
                if (profile.Configurations?.VideoEncoder is not null)
                {
                    Logger.LogInformation(
                        $"RTSP: Profile '{profile.token}' already has a video encoder configuration");
                    continue;
                }

                try
                {
                    var success = await RuntimeData.Helper.EnsureVideoEncoderConfiguration(profile.token, true);
                    if (success)
                    {
                        Logger.LogInformation(
                            $"RTSP: Successfully ensured video encoder configuration for existing profile '{profile.token}'");
                    }
                    else
                    {
                        Logger.LogWarning(
                            $"RTSP: Failed to ensure video encoder configuration for existing profile '{profile.token}'");
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex,
                        $"RTSP: Exception ensuring video encoder configuration for existing profile '{profile.token}'");
                }
            }
        }
    }

    #endregion

    #region Private Types

    /// <summary>
    /// Holds a streamer with the profile it was built from: Profile on the Profile S path and
    /// Profile2 on the Media2 path, the other one null. HeadId records the source index, which the
    /// rebuild check compares with the current head.
    /// </summary>
    private record StreamerRecord(
        IOnvifImageStreamer? Streamer,
        ServiceReference1.Profile? Profile,
        ServiceReference1.MediaProfile? Profile2,
        int HeadId
    );

    #endregion
}
