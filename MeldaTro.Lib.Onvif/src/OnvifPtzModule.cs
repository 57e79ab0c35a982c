/*
 * Drives a pan/tilt/zoom camera over ONVIF. Joystick pan, tilt and zoom calls become PtzState
 * values in a queue, and a background loop turns the newest one into a continuous move or a stop.
 * Presets, tours, home position, focus, day/night and auxiliary functions go out as one-off
 * fire-and-forget tasks instead. OnRuntimeDataReady starts initialization, which reads
 * capabilities, presets, node limits and FOV spaces, then sets _initialized and starts the loop;
 * most handlers return early until then. Cameras whose owner type name contains "HSeriesPlugin"
 * get iris control through vendor CGI URLs over plain HTTP instead of ONVIF imaging.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using PluginLoader.Enums;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Modules;
using System.Collections.Concurrent;

namespace MeldaTro.Lib.Onvif
{
    /// <summary>
    ///     Implements Ptz module for ONVIF.
    /// </summary>
    public class OnvifPtzModule<TSettings> : PTZModuleBase, IOnvifModule where TSettings : OnvifIndividualSettingsBase
    {
        #region public

        /// <summary>
        /// Assigned by the host. Every ONVIF call gets its client through RuntimeData.Helper, and
        /// most handlers return early while this is null.
        /// </summary>
        public OnvifRuntimeData? RuntimeData
        {
            get => _runtimeData;
            set => _runtimeData = value;
        }

        /// <summary>
        ///     Gets or sets the ONVIF-profile. 
        /// </summary>
        public ServiceReference1.Profile? Profile { protected get; set; }

        /// <summary>
        ///     Gets or sets the ONVIF-profile.
        /// </summary>
        public ServiceReference1.MediaProfile? Profile2 { protected get; set; }

        #endregion

        #region private

        /// <summary>
        /// Lifetime token passed to every fire-and-forget task; only OnDispose cancels it.
        /// </summary>
        protected readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Volatile so a value assigned on the host thread is seen by the background tasks that
        /// read RuntimeData.
        /// </summary>
        private volatile OnvifRuntimeData? _runtimeData;

        protected TSettings? _individualSettings;

        /// <summary>
        /// Gate checked by the motion handlers and by the mover loop's condition; clearing it on
        /// re-init or dispose makes the loop exit.
        /// </summary>
        protected volatile bool _initialized;
        /// <summary>
        /// Token of the current mover loop; a fresh one is created on each successful
        /// initialization.
        /// </summary>
        private CancellationTokenSource _moverCancellationTokenSource;
        /// <summary>
        /// Filled by OnPan, OnTilt and ZoomInOut; the mover loop applies only the newest entry and
        /// discards older ones.
        /// </summary>
        private volatile ConcurrentQueue<PtzState> _moveQueue;
        /// <summary>
        /// Used both as the maximum number of pending moves and as the idle poll delay in
        /// milliseconds inside Run.
        /// </summary>
        private const int _moveQueueLimit = 100;
        /// <summary>
        /// Base state built during initialization with the profile's default velocity spaces; the
        /// axis handlers derive queued states from it through Pan, Tilt and Zoom.
        /// </summary>
        private PtzState _ptzState;

        /// <summary>
        /// Maximum preset count reported by the first PTZ node; a value of 0 makes OnPrePosSave do
        /// nothing.
        /// </summary>
        private int _presetsSupported;
        /// <summary>
        /// Maps a numeric preset position to the device's preset token. It is filled from presets
        /// whose name parses as an integer and kept current by save and clear.
        /// </summary>
        private volatile ConcurrentDictionary<int, string> _presetTokenMap;

        /// <summary>
        /// Maximum number of preset tours reported by the node; OnCameraTourStart rejects larger
        /// tour IDs.
        /// </summary>
        private int _toursSupported;
        /// <summary>
        /// Token of the tour created by the last OnCameraTourStart; it is stopped and removed
        /// before a new tour starts or on OnCameraTourStop.
        /// </summary>
        private string? _activePresetTourToken;

        /// <summary>
        /// Bounds of the FOV pan/tilt translation space read from the device. They stay 0 unless
        /// that space is advertised, and area zoom uses them to map click positions.
        /// </summary>
        private float _relativeMoveMaxPan;
        private float _relativeMoveMinPan;
        private float _relativeMoveMaxTilt;
        private float _relativeMoveMinTilt;
        /// <summary>
        /// Set when the device lists the FOV zoom space; it selects which zoom formula
        /// OnCameraAreaZoom uses.
        /// </summary>
        private bool _fovZoomSupported;

        /// <summary>
        /// ONVIF standard space URI, compared against the spaces the device advertises.
        /// </summary>
        private const string _onvifZoomSpaceFov = "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationSpaceFov";
        private bool _fovPanTiltSupported;
        private const string _onvifPanTiltSpaceFov = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationSpaceFov";

        #endregion

        /// <summary>
        ///     Gets the profile token from Profile or Profile2.
        /// </summary>
        private string ProfileToken =>
            Profile2?.token ?? Profile?.token ?? string.Empty;

        public ILogger GetLogger() => Logger;

        /// <summary>
        ///     Gets the video source token from Profile or Profile2.
        /// </summary>
        private string VideoSourceToken =>
            Profile2?.Configurations?.VideoSource?.SourceToken ?? Profile?.VideoSourceConfiguration?.SourceToken ?? string.Empty;

        /// <inheritdoc />
        public OnvifPtzModule()
        {
            _moveQueue = new ConcurrentQueue<PtzState>();
            _moverCancellationTokenSource = new CancellationTokenSource();
            // The mover token starts out cancelled, so OnInitializePtzAsync can cancel it
            // unconditionally before any loop has ever run.
            _moverCancellationTokenSource.Cancel();
            _presetTokenMap = new ConcurrentDictionary<int, string>();
        }

        /// <inheritdoc/>
        public void OnRuntimeDataReady()
        {
            // Initialization runs on the thread pool; an exception it rethrows lands in the
            // discarded task, not in the host's call.
            _ = Task.Run(async () => await OnInitializePtzAsync(), _cancellationTokenSource.Token);
        }

        /// <summary>   
        ///     Initializes the PTZ module.
        /// </summary>
        protected virtual async Task OnInitializePtzAsync()
        {
            // Stops any running mover loop and drops stale moves before the device is queried
            // again, so a re-initialization never applies old requests.
            _initialized = false;
            _moverCancellationTokenSource.Cancel();
            _moveQueue.Clear();

            if (RuntimeData == null)
            {
                Logger?.LogWarning("RuntimeData is null. Cannot initialize PTZ.");
                return;
            }

            try
            {
                if (Profile == null && Profile2 == null)
                {
                    Logger?.LogWarning("PTZ: Cannot initialize: No profiles.");
                    return;
                }

                ServiceReference1.Capabilities1 capabilities = await RuntimeData.Helper.GetCapabilities();
                // Without a PTZ service address the method returns with _initialized still false,
                // so PTZ stays inert.
                if (capabilities?.PTZ == null || string.IsNullOrEmpty(capabilities.PTZ.XAddr)) return;
                await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.MediaClient>();

                // A PTZ configuration is needed on at least one profile; Profile2 values take
                // precedence when both exist.
                if (Profile?.PTZConfiguration == null && Profile2?.Configurations?.PTZ == null) return;
                // The speed template holds only the velocity spaces; the x, y and zoom values come
                // from the PtzState axis methods.
                _ptzState = new PtzState(new ServiceReference1.PTZSpeed
                {
                    PanTilt = new()
                    {
                        space = Profile2?.Configurations?.PTZ?.DefaultContinuousPanTiltVelocitySpace ?? Profile?.PTZConfiguration.DefaultContinuousPanTiltVelocitySpace
                    },
                    Zoom = new()
                    {
                        space = Profile2?.Configurations?.PTZ?.DefaultContinuousZoomVelocitySpace ?? Profile?.PTZConfiguration.DefaultContinuousZoomVelocitySpace
                    }
                });

                ServiceReference1.PTZClient ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                try
                {
                    // Preset names act as positions: a preset named "3" maps position 3 to its
                    // token, and names like "Gate" are skipped. TryAdd keeps the first token when
                    // two presets share a number. Errors while listing presets are swallowed so
                    // PTZ still initializes.
                    var presets = (await ptz.GetPresetsAsync(ProfileToken)).Preset ?? [];
                    foreach (var preset in presets)
                    {
                        if (int.TryParse(preset.Name, out int presetIndex))
                        {
                            _presetTokenMap.TryAdd(presetIndex, preset.token);
                        }
                        else
                        {
                            Logger?.LogDebug($"PTZ: Cannot load prepos '{preset.Name}'.");
                        }
                    }
                }
                catch
                {
                }

                // FOV ranges are read before the mover starts so area zoom has them once
                // _initialized is true.
                await InitializeAreaZoomAsync(ptz);

                // Get ptz node for count of supported presets
                var node = (await ptz.GetNodesAsync()).PTZNode.First();
                // Only the first PTZ node is consulted for the preset and tour limits.
                _presetsSupported = node?.MaximumNumberOfPresets ?? 0;
                Logger?.LogInformation($"PTZ: Maximum of {_presetsSupported} preset positions supported.");

                _toursSupported = node?.Extension?.SupportedPresetTour?.MaximumNumberOfPresetTours ?? 0;
                Logger?.LogInformation($"PTZ: Maximum of {_toursSupported} preset tours supported.");

                // The new token and the flag must be set before Run, because the loop condition
                // checks both and would exit at once otherwise.
                _moverCancellationTokenSource = new CancellationTokenSource();
                _initialized = true;
                Run(_moverCancellationTokenSource.Token);
                Logger?.LogTrace("PTZ initialized.");
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "error in PTZ module");
                // The rethrow reaches the discarded Task.Run task; _initialized stays false, so
                // the handlers remain inert.
                throw;
            }
        }

        /// <summary>
        ///     Starts the loop that applies queued movements to the camera.
        /// </summary>
        /// <param name="cancellationToken"></param>
        private void Run(CancellationToken cancellationToken)
        {
            // The lambda is async, so the task StartNew returns completes at its first await; the
            // loop itself keeps running on the default scheduler until the flag clears or the
            // token cancels.
            Task.Factory.StartNew(async () =>
            {
                while (_initialized && !cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        // With nothing queued, the loop waits 100 ms and polls again.
                        if (!_moveQueue.TryPeek(out var _))
                        {
                            await Task.Delay(_moveQueueLimit, cancellationToken);
                            continue;
                        }

                        if (cancellationToken.IsCancellationRequested) break;

                        PtzState moveTo = default;
                        // Drains the whole queue and keeps only the last entry. For queued [pan
                        // 0.2, pan 0.4, stop], the two pans are logged as discarded and only the
                        // stop is sent.
                        while (_moveQueue.TryDequeue(out var res))
                        {
                            if (_moveQueue.TryPeek(out _)) Logger?.LogTrace($"PTZ: Discarding piled up state {res}");
                            else moveTo = res;
                        }
                        // Makes one device call per iteration; requests that arrive meanwhile pile
                        // up and are collapsed on the next pass.
                        await DoPTZAsync(moveTo, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                        Logger?.LogTrace("PTZ task cancelled.");
                        // After a cancellation the while condition is checked again, which ends
                        // the loop when the mover token was cancelled.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        // Other errors are logged and the loop keeps going, so one failed call
                        // does not stop later movements.
                        Logger?.LogError(ex, "Error in PTZ module. Message = {exception}", ex.Message);
                    }
                }
            },
            cancellationToken,
            TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach,
            TaskScheduler.Default);
        }

        /// <summary>   
        ///     Fetch the current imaging settings and apply changes via the provided callback, then save back.
        /// </summary>
        private async Task UpdateSettingsAsync(Action<ServiceReference1.ImagingSettings20> callback, CancellationToken cancellationToken)
        {
            if (RuntimeData == null)
                return;

            ServiceReference1.ImagingPortClient imaging = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.ImagingPortClient>();

            // Read-modify-write: the callback changes the fetched settings object in place, and
            // the fields it leaves alone are sent back as they were read.
            ServiceReference1.ImagingSettings20 settings = await imaging.GetImagingSettingsAsync(VideoSourceToken);
            callback.Invoke(settings);
            // The third argument is ONVIF ForcePersistence, passed as false.
            await imaging.SetImagingSettingsAsync(VideoSourceToken, settings, false);
        }

        /// <inheritdoc/>
        protected override void OnSettingsChanged()
        {
        }

        /// <inheritdoc/>
        public void OnAfterSettingsChanged()
        {
            // Throws when the device's individual settings are not a TSettings. Until this
            // succeeds, SmoothSpeed uses its built-in defaults.
            _individualSettings = PluginSettings.DeviceSettings.IndividualSettings as TSettings ?? throw new Exception($"Could not get or cast {typeof(TSettings)}.");
        }

        /// <inheritdoc/>
        protected override void OnHttpCommand(string path, RequestMethod method, byte[] body, string options)
        {
            // The request runs in the background, and the caller never sees its result or
            // exceptions.
            _ = Task.Run(async () =>
            {
                var content = new ByteArrayContent(body);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                if (!string.IsNullOrEmpty(options))
                {
                    try
                    {
                        // Options are a JSON object of strings. For example,
                        // {"ContentType":"text/plain"} replaces the default JSON type; invalid
                        // JSON is logged and the JSON type is kept.
                        var optionsObj = JsonSerializer.Deserialize<Dictionary<string, string>>(options);
                        if (optionsObj?.ContainsKey("ContentType") == true)
                        {
                            content.Headers.ContentType = new MediaTypeHeaderValue(optionsObj["ContentType"]);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger?.LogError(ex, "Error parsing HTTP options.");
                    }
                }

                var connectionSettings = PluginSettings.DeviceSettings.ConnectionSettings;
                // The port and scheme both follow UseHTTPS, so the two always match.
                uint port = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
                string scheme = connectionSettings.UseHTTPS ? "https" : "http";

                // A path of "/cgi/run" becomes "cgi/run", so the URI has a single slash after the
                // port.
                if (path.StartsWith("/")) path = path.Substring(1);
                var uri = new Uri($"{scheme}://{connectionSettings.Host}:{port}/{path}");

                // A new handler and client are created for each command and disposed once the
                // request finishes; credentials come from the connection settings.
                using var handler = new HttpClientHandler
                {
                    Credentials = new System.Net.NetworkCredential(
                        PluginSettings.DeviceSettings.ConnectionSettings.User,
                        PluginSettings.DeviceSettings.ConnectionSettings.PassEnc)
                };
                using var client = new HttpClient(handler);
                // The responses are not inspected. GET and DELETE send no body, and unknown
                // methods send nothing.
                switch (method)
                {
                    case RequestMethod.Get:
                        await client.GetAsync(uri);
                        break;
                    case RequestMethod.Post:
                        await client.PostAsync(uri, content);
                        break;
                    case RequestMethod.Put:
                        await client.PutAsync(uri, content);
                        break;
                    case RequestMethod.Delete:
                        await client.DeleteAsync(uri);
                        break;
                    default:
                        break;
                }
            });
        }

        protected override void OnDispose()
        {
            // Clearing the flag first makes the mover loop and motion handlers stop; the two
            // cancels then end pending waits and background tasks.
            _initialized = false;
            _moverCancellationTokenSource.Cancel();
            _cancellationTokenSource.Cancel();
        }

        protected override void OnPan(int speed)
        {
            if (!_initialized) return;
            // Raw speed goes through SmoothSpeed. While 100 moves are pending, new requests are
            // dropped until the loop drains the queue.
            var ptzState = _ptzState.Pan(SmoothSpeed(speed));
            if (_moveQueue.Count < _moveQueueLimit)
                _moveQueue.Enqueue(ptzState);
        }

        protected override void OnTilt(int speed)
        {
            if (!_initialized) return;
            // The sign is inverted after smoothing, so an input of 255 queues a tilt of -1 and
            // -255 queues +1.
            var ptzState = _ptzState.Tilt(-SmoothSpeed(speed));
            if (_moveQueue.Count < _moveQueueLimit)
                _moveQueue.Enqueue(ptzState);
        }

        protected override void ZoomInOut(int speed)
        {
            if (!_initialized) return;

            // Linear with no deadzone or minimum: 255 gives -1 and -128 gives about 0.502, the
            // sign being inverted for the device.
            var ptzState = _ptzState.Zoom((speed / 255f) * -1);
            if (_moveQueue.Count < _moveQueueLimit)
                _moveQueue.Enqueue(ptzState);
        }

        protected override void FocusNearFar(int speed)
        {
            if (!_initialized || RuntimeData == null)
                return;

            // Continuous focus speed is speed/255, so 255 becomes 1 and -255 becomes -1.
            _ = Task.Run(async () =>
            {
                var imaging = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.ImagingPortClient>();

                await imaging.MoveAsync(VideoSourceToken, new ServiceReference1.FocusMove()
                {
                    Continuous = new ServiceReference1.ContinuousFocus()
                    {
                        Speed = speed / 255f
                    }
                });
            }, _cancellationTokenSource.Token);
        }

        protected override void OnDayNightMode(DayNightMode mode)
        {
            if (!_initialized || RuntimeData == null)
                return;

            // Day puts the IR cut filter ON, Night turns it OFF, and Auto or any other value
            // selects AUTO.
            var filterMode = mode switch
            {
                DayNightMode.Day => ServiceReference1.IrCutFilterMode.ON,
                DayNightMode.Night => ServiceReference1.IrCutFilterMode.OFF,
                DayNightMode.Auto => ServiceReference1.IrCutFilterMode.AUTO,
                _ => ServiceReference1.IrCutFilterMode.AUTO
            };

            _ = Task.Run(async () =>
            {
                await UpdateSettingsAsync(s => s.IrCutFilter = filterMode, _cancellationTokenSource.Token);
            }, _cancellationTokenSource.Token);
        }

        protected override void OnCameraAreaZoom(float x, float y, ZoomDirection direction, int rectangleWidth, int rectangleHeight, int width, int height)
        {
            // Zero width or height would divide by zero in the position mapping below.
            if (!_initialized || RuntimeData == null || width == 0 || height == 0)
                return;

            if (!_fovPanTiltSupported)
            {
                Logger?.LogWarning("PTZ: Area zoom is not supported by this camera.");
                return;
            }

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // Maps a click to the FOV range. With a range of -1..1, width 1000 and x 750:
                // 0.75*2 - 1 = 0.5. Tilt is inverted, so y 250 of 1000 gives -(0.5 - 1) = 0.5.
                float pan = x / width * (_relativeMoveMaxPan - _relativeMoveMinPan) - Math.Abs(_relativeMoveMinPan);
                float tilt = -1 * (y / height * (_relativeMoveMaxTilt - _relativeMoveMinTilt) - Math.Abs(_relativeMoveMinTilt));
                float zoom = 0.0f;

                if (_fovZoomSupported)
                {
                    // FOV zoom is the view-to-rectangle ratio, so a 250-pixel-wide rectangle in a
                    // 1000-pixel view gives 1/0.25 = 4.
                    zoom = direction != ZoomDirection.ZoomNone
                    ? 1f / ((float)rectangleWidth / (float)width)
                    : 0.0f;
                }
                else
                {
                    // Without FOV zoom, the value is the direction's numeric enum value minus the
                    // rectangle-to-view width ratio; a half-width rectangle subtracts 0.5.
                    zoom = direction != ZoomDirection.ZoomNone
                    ? (int)direction - ((float)rectangleWidth / (float)width)
                    : 0.0f;
                }

                await ptz.RelativeMoveAsync(ProfileToken, new ServiceReference1.PTZVector()
                {
                    PanTilt = new ServiceReference1.Vector2D()
                    {
                        space = _onvifPanTiltSpaceFov,
                        x = pan,
                        y = tilt
                    },
                    Zoom = new ServiceReference1.Vector1D()
                    {
                        x = zoom,
                        space = _fovZoomSupported ? _onvifZoomSpaceFov : ""
                    }
                }, null);
            }, _cancellationTokenSource.Token);
        }

        protected override void IrisOpenClose(int speed)
        {
            // H-series cameras use the vendor CGI path, and the call blocks until the requests
            // have finished.
            if (IsH1Plugin())
            {
                HandleH1IrisAsync(speed).Wait(); // Blocking for this event since it's not awaited by the caller
                return;
            }

            // Other cameras switch exposure to manual and set iris to speed/255, so 128 gives
            // about 0.502.
            UpdateSettingsAsync(s =>
            {
                s.Exposure.Mode = ServiceReference1.ExposureMode.MANUAL;
                s.Exposure.IrisSpecified = true;
                s.Exposure.Iris = speed / 255f;
            }, _cancellationTokenSource.Token);
        }

        protected override void HomePos()
        {
            if (!_initialized || RuntimeData == null)
                return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // The home position is reached with the device's default speed, since none is
                // passed.
                await ptz.GotoHomePositionAsync(ProfileToken, null);
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Handles function keys in the background. Light and washer send ONVIF auxiliary strings
        /// such as "tt:IRLamp|On", autofocus toggles the focus mode, and manual iris acts only on
        /// H-series cameras.
        /// </summary>
        protected override void SpecialFunctions(FunctionKeyType keyType, bool state, int? specialKey)
        {
            _ = Task.Run(async () =>
            {
                if (RuntimeData == null)
                    return;

                switch (keyType)
                {
                    case FunctionKeyType.LightOnOff:
                        var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();
                        await ptz.SendAuxiliaryCommandAsync(ProfileToken, "tt:IRLamp|" + (state ? "On" : "Off"));
                        break;
                    case FunctionKeyType.WashOnOff:
                        var ptz2 = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();
                        await ptz2.SendAuxiliaryCommandAsync(ProfileToken, "tt:Washer|" + (state ? "On" : "Off"));
                        break;
                    case FunctionKeyType.AutoFocusOnOff:
                        await UpdateSettingsAsync(s =>
                        {
                            s.Focus.AutoFocusMode = state
                                ? ServiceReference1.AutoFocusMode.AUTO
                                : ServiceReference1.AutoFocusMode.MANUAL;
                        }, _cancellationTokenSource.Token);
                        break;
                    case FunctionKeyType.ManualIrisOnOff:
                        if (IsH1Plugin())
                        {
                            // The button state is passed as autoIris: true selects "auto" exposure
                            // and false selects "autoiris".
                            await HandleH1ManualIrisToggleAsync(state);
                        }
                        break;
                    default:
                        Logger?.LogInformation($"Special function not supported: {keyType}");
                        break;
                }
            }, _cancellationTokenSource.Token);
        }

        protected override void OnPrePosCallUp(int position)
        {
            // Position 0 also recalls the home position; the preset lookup below still runs for 0.
            if (position == 0) OnDefaultPosCallUp();
            if (!_presetTokenMap.ContainsKey(position) ||
                !_initialized || RuntimeData == null)
                return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // Full speed of 1 is requested on every axis.
                await ptz.GotoPresetAsync(ProfileToken, _presetTokenMap[position], new()
                {
                    PanTilt = new()
                    {
                        x = 1,
                        y = 1
                    },
                    Zoom = new()
                    {
                        x = 1
                    }
                });
            }, _cancellationTokenSource.Token);
        }

        protected override void OnPrePosSave(int position)
        {
            if (position == 0) OnDefaultPosSave();
            // Position 0 also saves the home position. Positions are accepted from 0 up to the
            // device maximum, and nothing is saved when the device reports 0 presets.
            if (!_initialized || RuntimeData == null || _presetsSupported == 0 || position > _presetsSupported || position < 0) return;

            var request = new ServiceReference1.SetPresetRequest()
            {
                PresetName = position.ToString(),
                ProfileToken = ProfileToken,
            };
            // Passing the existing token makes the device overwrite that preset instead of
            // creating another one.
            if (_presetTokenMap.TryGetValue(position, out var presetToken)) request.PresetToken = presetToken;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                var response = await ptz.SetPresetAsync(request);
                string token = response.PresetToken;
                // Stores whatever token the device returns, which covers both a new preset and an
                // overwritten one.
                _presetTokenMap.AddOrUpdate(position, token, (_, _) => token);
            }, _cancellationTokenSource.Token);
        }

        protected override void OnPrePosClear(int position)
        {
            if (!_presetTokenMap.ContainsKey(position) ||
                !_initialized || RuntimeData == null)
                return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // The map entry is removed only after the device call succeeds; if
                // RemovePresetAsync throws, the entry stays.
                await ptz.RemovePresetAsync(ProfileToken, _presetTokenMap[position]);
                _presetTokenMap.TryRemove(position, out _);
            }, _cancellationTokenSource.Token);
        }

        protected override void OnCameraTourStart(int tourID, string tourName)
        {
            // Only the upper bound of tourID is checked against the device maximum.
            if (!_initialized || RuntimeData == null || tourID > _toursSupported)
                return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // A running tour is stopped and removed first. A failure is only logged, and the
                // token is cleared anyway so the new tour is still created.
                var previousTourToken = _activePresetTourToken;
                if (!string.IsNullOrEmpty(previousTourToken))
                {
                    try
                    {
                        await ptz.OperatePresetTourAsync(ProfileToken,
                            previousTourToken,
                            ServiceReference1.PTZPresetTourOperation.Stop);
                        await ptz.RemovePresetTourAsync(ProfileToken, previousTourToken);
                    }
                    catch (Exception ex)
                    {
                        Logger?.LogWarning(ex, "Could not stop previous camera tour {token}", previousTourToken);
                    }
                    _activePresetTourToken = null;
                }

                // The new tour is created, named with tourName, marked AutoStart and then started
                // explicitly.
                string token = await ptz.CreatePresetTourAsync(ProfileToken);
                _activePresetTourToken = token;

                await ptz.ModifyPresetTourAsync(ProfileToken, new ServiceReference1.PresetTour()
                {
                    token = _activePresetTourToken,
                    Name = tourName,
                    AutoStart = true
                });

                await ptz.OperatePresetTourAsync(ProfileToken,
                    _activePresetTourToken,
                    ServiceReference1.PTZPresetTourOperation.Start);
            }, _cancellationTokenSource.Token);
        }

        protected override void OnCameraTourStop()
        {
            if (!_initialized || RuntimeData == null || string.IsNullOrEmpty(_activePresetTourToken))
                return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                await ptz.OperatePresetTourAsync(ProfileToken,
                    _activePresetTourToken,
                    ServiceReference1.PTZPresetTourOperation.Stop);

                await ptz.RemovePresetTourAsync(ProfileToken, _activePresetTourToken);
                // The token is cleared only when both the stop and the removal succeeded.
                _activePresetTourToken = null;
            }, _cancellationTokenSource.Token);
        }

        protected override void OnDefaultPosCallUp()
        {
            // The default position is the camera's ONVIF home position.
            HomePos();
        }

        protected override void OnDefaultPosSave()
        {
            if (!_initialized || RuntimeData == null) return;

            _ = Task.Run(async () =>
            {
                var ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                await ptz.SetHomePositionAsync(ProfileToken);
            }, _cancellationTokenSource.Token);
        }

        protected override void OnDefaultPosClear()
        {
        }

        /// <summary>
        ///     Implemented in derived classes to manipulate the <see cref="PtzState" /> before it's applied.
        /// </summary>
        /// <param name="ptzState">Next PtzState, that is about to be applied</param>
        /// <returns>Adjusted <see cref="PtzState" /> or the parameter <c>ptzState</c> if no adjustment is desired.</returns>
        protected virtual PtzState PreprocessPtzState(PtzState ptzState)
        {
            // Returns the state unchanged; DoPTZAsync sends whatever an override returns.
            return ptzState;
        }

        /// <summary>
        ///     Applies the given <see cref="PtzState" /> to the camera.
        /// </summary>
        /// <param name="ptzState">Ptz State to apply.</param>
        /// <param name="cancellationToken">The cancellation token to interrupt the task.</param>
        /// <exception cref="Exception"></exception>
        private async Task DoPTZAsync(PtzState ptzState, CancellationToken cancellationToken)
        {
            if (RuntimeData == null)
                return;

            ptzState = PreprocessPtzState(ptzState);
            try
            {
                ServiceReference1.PTZClient ptz = await RuntimeData.Helper.GetRequiredCachedClientAsync<ServiceReference1.PTZClient>();

                // A positive Sum sends a continuous move with the state's speeds; anything else
                // stops both pan/tilt and zoom.
                if (ptzState.Sum() > 0)
                {
                    Logger?.LogDebug($"PTZ: Moving {ptzState}");
                    await ptz.ContinuousMoveAsync(ProfileToken, ptzState.GetPtzSpeed(), null);
                }
                else
                {
                    Logger?.LogDebug("PTZ: Stopping.");
                    await ptz.StopAsync(ProfileToken, true, true);
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "");
                // The rethrow reaches the Run loop, which logs the error again and keeps running.
                throw;
            }
        }

        /// <summary>
        /// Takes speeds in -255..255. The deadzone is compared with the raw speed, so the default
        /// 0.01 rejects only 0. For 128: 0.502, squared with its sign to 0.252, above the 0.1
        /// minimum, result 0.252. For 20: 0.078 becomes 0.0061 and is raised to 0.1.
        /// </summary>
        private float SmoothSpeed(float speed)
        {
            var absSpeed = Math.Abs(speed);
            if (absSpeed < (_individualSettings?.PtzStickDeadzone ?? 0.01f)) return 0;
            var res = speed / 255f;
            if (_individualSettings?.PtzStickExponential ?? true)
                res *= Math.Abs(res);
            var sign = Math.Sign(res);
            res = sign * Math.Max(_individualSettings?.PtzMinimumMoveSpeed ?? 0.1f, Math.Abs(res));

            return Math.Clamp(res, -1, 1);
        }

        /// <summary>
        ///     Initializes the supported area zoom
        /// </summary>
        /// <param name="ptz"></param>
        /// <returns></returns>
        private async Task InitializeAreaZoomAsync(ServiceReference1.PTZClient ptz)
        {
            // Resetting first means a device that no longer offers FOV spaces leaves area zoom
            // disabled after a re-initialization.
            _relativeMoveMaxPan = 0.0f;
            _relativeMoveMinPan = 0.0f;
            _relativeMoveMaxTilt = 0.0f;
            _relativeMoveMinTilt = 0.0f;
            _fovPanTiltSupported = false;
            _fovZoomSupported = false;

            try
            {
                // Options are queried for the PTZ configuration token, with Profile2 preferred
                // over Profile.
                var ptzToken = Profile2?.Configurations?.PTZ?.token ?? Profile?.PTZConfiguration?.token;
                if (string.IsNullOrEmpty(ptzToken))
                    return;

                var options = await ptz.GetConfigurationOptionsAsync(ptzToken);
                var spaces = options?.Spaces;

                // Check pan/tilt FOV space
                if (spaces?.RelativePanTiltTranslationSpace == null)
                    return;

                // The first matching FOV space supplies the pan and tilt bounds used by
                // OnCameraAreaZoom.
                foreach (var space in spaces.RelativePanTiltTranslationSpace)
                {
                    if (space.URI == _onvifPanTiltSpaceFov)
                    {
                        _relativeMoveMaxPan = space.XRange.Max;
                        _relativeMoveMinPan = space.XRange.Min;
                        _relativeMoveMaxTilt = space.YRange.Max;
                        _relativeMoveMinTilt = space.YRange.Min;
                        _fovPanTiltSupported = true;
                        Logger?.LogInformation($"PTZ: FOV pan/tilt supported. Pan [{_relativeMoveMinPan}..{_relativeMoveMaxPan}], Tilt [{_relativeMoveMinTilt}..{_relativeMoveMaxTilt}]");
                        break;
                    }
                }

                // Check zoom FOV space
                if (spaces.RelativeZoomTranslationSpace != null)
                {
                    // The zoom FOV range is only logged; area zoom uses this only as a flag.
                    foreach (var space in spaces.RelativeZoomTranslationSpace)
                    {
                        if (space.URI == _onvifZoomSpaceFov)
                        {
                            _fovZoomSupported = true;
                            Logger?.LogInformation($"PTZ: FOV zoom supported. Zoom [{space.XRange.Min}..{space.XRange.Max}]");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors leave area zoom disabled without failing the initialization.
                Logger?.LogWarning(ex, "PTZ: Failed to query area zoom configuration options.");
            }
        }

        /// <summary>
        /// A case-insensitive substring test on the owner's runtime type name; it returns false
        /// when Owner is null.
        /// </summary>
        private bool IsH1Plugin()
        {
            // Get the actual type name of the owner plugin instance
            return Owner?.GetType().Name.Contains("HSeriesPlugin", StringComparison.OrdinalIgnoreCase) == true;
        }

        private async Task HandleH1ManualIrisToggleAsync(bool autoIris)
        {
            try
            {
                var connectionSettings = PluginSettings.DeviceSettings.ConnectionSettings;
                uint port = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
                string scheme = connectionSettings.UseHTTPS ? "https" : "http";
                string baseUrl = $"{scheme}://{connectionSettings.Host}:{port}";

                var handler = new HttpClientHandler
                {
                    Credentials = new System.Net.NetworkCredential(connectionSettings.User, connectionSettings.PassEnc)
                };

                // The handler certificate setting follows the AllowNoCertificate connection
                // option.
                if (connectionSettings.AllowNoCertificate)
                {
                    handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true;
                }

                using var client = new HttpClient(handler);

                string exposureMode = autoIris ? "auto" : "autoiris";
                string cgiUrl = $"{baseUrl}/cgi-bin/admin/param.cgi?action=update&ImageSource.I0.Sensor.Exposure={exposureMode}";
                // The response status is only logged on failure, and exceptions are caught below,
                // so the caller never sees an error.
                var response = await client.GetAsync(cgiUrl);

                if (!response.IsSuccessStatusCode)
                {
                    Logger?.LogWarning($"H1 Iris: Failed to set exposure mode to '{exposureMode}'. StatusCode: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error in H1 Manual Iris toggle.");
            }
        }

        private async Task HandleH1IrisAsync(int speed)
        {
            // A zero speed sends no request at all.
            if (speed == 0) return;

            try
            {
                var connectionSettings = PluginSettings.DeviceSettings.ConnectionSettings;
                uint port = connectionSettings.UseHTTPS ? connectionSettings.HTTPSPort : connectionSettings.Port;
                string scheme = connectionSettings.UseHTTPS ? "https" : "http";
                string baseUrl = $"{scheme}://{connectionSettings.Host}:{port}";

                var handler = new HttpClientHandler
                {
                    Credentials = new System.Net.NetworkCredential(connectionSettings.User, connectionSettings.PassEnc)
                };

                if (connectionSettings.AllowNoCertificate)
                {
                    handler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true;
                }

                using var client = new HttpClient(handler);

                // 1. Ensure exposure is in 'auto' mode
                var autoCgiUrl = $"{baseUrl}/cgi-bin/admin/param.cgi?action=update&ImageSource.I0.Sensor.Exposure=auto";
                // If switching exposure to auto fails, the iris command is not sent.
                var autoResponse = await client.GetAsync(autoCgiUrl);
                if (!autoResponse.IsSuccessStatusCode)
                {
                    Logger?.LogWarning($"H1 Iris: Failed to set auto exposure mode. StatusCode: {autoResponse.StatusCode}");
                    return;
                }

                // 2. Send relative iris command
                // Map -255..255 to -10..10 (10 is max left/open, -10 is max right/close)
                int irisValue = -1 * (int)Math.Round((speed / 255.0) * 10.0);
                var cgiUrl = $"{baseUrl}/cgi-bin/com/ptz.cgi?iris={irisValue}";
                var response = await client.GetAsync(cgiUrl);

                if (!response.IsSuccessStatusCode)
                {
                    Logger?.LogWarning($"H1 Iris: Failed to send relative iris command. StatusCode: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error in H1 Iris control.");
            }
        }
    }
}
