/*
 * Probes an ONVIF camera and builds the list of its video heads with their status and
 * capabilities. TestAuth makes one authenticated device call. GetHeads requests the device, Media,
 * Media2 and PTZ clients concurrently and prefers Media2 over Media1. It makes one head per video
 * source, then starts the RTSP stream check and the PTZ, resolution, stream-limit and snapshot
 * probes at the same time. Each probe writes its own properties onto the shared CameraHead
 * objects. The stream check's continuation updates the shared status and error list, and cancels
 * the other probes when the check does not connect.
 */
using Microsoft.Extensions.Logging;
using PluginLoader;
using static PluginLoader.ConnectionSettingsFeedback.Types;
using MeldaTro.Api.Enums;
using MeldaTro.Sdk;
using RtspClientSharp;
using RtspClientSharp.Rtsp;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Security.Authentication;
using System.Threading.Tasks;
using InvalidCredentialException = System.Security.Authentication.InvalidCredentialException;
using MediaProfile = ServiceReference1.Profile;
using NetworkCredential = System.Net.NetworkCredential;

namespace MeldaTro.Lib.Onvif;

/// <summary>
/// Holds only the logger. Every method builds its own OnvifHelper and clients from the settings
/// passed in.
/// </summary>
internal class OnvifMetaTools(ILogger logger)
{
    private readonly ILogger _logger = logger;

    /// <summary>
    /// Returns false only when no device client could be obtained. A failing DNS call is not caught
    /// here, so its exception reaches the caller instead of producing false.
    /// </summary>
    public async Task<bool> TestAuth(BaseConnectionSettings connectionSettings)
    {
        var onvifHelper = new OnvifHelper(connectionSettings, _logger);
        var device = await onvifHelper.GetCachedClientAsync<ServiceReference1.DeviceClient>();

        if (device != null)
        {
            // GetDNS serves as a cheap request that needs valid credentials, so completing it is
            // taken as a successful login.
            await device.GetDNSAsync();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds one head per video source that has a string token and skips sources without a token.
    /// IsPtz starts false and is set later by GetPTZSupported.
    /// </summary>
    public async Task<List<CameraHead>> GetVideoSources(IOnvifMediaHelper media, CancellationToken cancellation)
    {
        var cameraHeads = new List<CameraHead>();

        var videoSources = await media.GetVideoSourcesAsync().WaitAsync(cancellation);
        foreach (var video in videoSources)
        {
            if (video.Token is not string token) continue;
            cameraHeads.Add(new CameraHead
            {
                VideoSourceToken = token,
                IsPtz = false
            });
        }

        return cameraHeads;
    }

    /// <summary>
    /// Probes one camera and returns its connection status, its heads with PTZ, resolution and
    /// stream-limit details and preview, and any error messages. The method reports failures through the status
    /// and messages and does not rethrow them.
    /// </summary>
    public async Task<Tuple<CameraConnectionStatus, List<CameraHead>, IEnumerable<string>>> GetHeads(PluginSettings settings, CancellationToken cancellation)
    {
        var errorMessages = new List<string>();
        var cameraHeads = new List<CameraHead>();
        var status = CameraConnectionStatus.CameraConnectionStatusIgnorableError;

        try
        {
            ArgumentNullException.ThrowIfNull(settings, nameof(settings));
            var helper = new OnvifHelper(settings.DeviceSettings.ConnectionSettings, _logger);
            // The four client requests start together and are awaited one by one below. Only a
            // Media2 failure is tolerated; a failure from any of the others reaches the outer
            // catch blocks.
            var mediaTask = helper.GetCachedClientAsync<ServiceReference1.MediaClient>().AsTask().WaitAsync(cancellation);
            var media2Task = helper.GetCachedClientAsync<ServiceReference1.Media2Client>().AsTask().WaitAsync(cancellation);
            var deviceTask = helper.GetCachedClientAsync<ServiceReference1.DeviceClient>().AsTask().WaitAsync(cancellation);
            var ptzTask = helper.GetCachedClientAsync<ServiceReference1.PTZClient>().AsTask().WaitAsync(cancellation);

            ServiceReference1.Media2Client? media2 = null;
            try
            {
                // Cameras without Profile T may fail here, which leaves media2 null so that Media1
                // is used instead.
                media2 = await media2Task;
            }
            catch (Exception)
            {
                _logger.LogInformation("Camera {ip} does not support Onvif Media2 / Profile T.", settings.DeviceSettings.ConnectionSettings.Host);
            }
            var media = await mediaTask;
            var device = await deviceTask;
            var ptz = await ptzTask;

            var media1 = media is null ? null : new OnvifMedia1Helper(media);
            var media2_2 = media2 is null ? null : new OnvifMedia2Helper(media2);

            // Media2 is preferred for profiles, resolutions, streams and snapshots. Media1 is used
            // only when Media2 is unavailable.
            var media_helper = (IOnvifMediaHelper?)media2_2 ?? media1;

            if (
                    device is null ||
                    media_helper is null
                )
            {
                return Tuple.Create(
                    CameraConnectionStatus.CameraConnectionStatusInvalidPluginError,
                    new List<CameraHead>(),
                    new[] { "Device not an Onvif Camera" }.AsEnumerable()
                );
            }

            // The profile request is started before the DNS call so both run at once. The DNS call
            // works as the credential check, and its failures are sorted by the catch blocks
            // below.
            var profileTask = media_helper.GetProfilesAsync().WaitAsync(cancellation);
            await device.GetDNSAsync().WaitAsync(cancellation);

            // Video sources are read through Media1 when it exists, even when Media2 handles
            // everything else.
            cameraHeads = await GetVideoSources((IOnvifMediaHelper?)media1 ?? media_helper, cancellation);

            // With no heads the status stays IgnorableError, and it stays that way unless the
            // stream check below changes it.
            if (cameraHeads.Count > 0)
                status = CameraConnectionStatus.CameraConnectionStatusConnected;

            var profiles = await profileTask;

            // This source is cancelled by the stream check or by the caller's token, so the probes
            // below stop when the stream check fails or the caller cancels.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellation);

            // The stream check takes the caller's token, not cts, so cancelling the probes cannot
            // cancel the check itself. The continuation runs whatever the outcome. A non-connected
            // result or a fault both cancel cts and overwrite status. For example, when the first
            // head has no profile, the probes are cancelled and status becomes IgnorableError even
            // though heads were found.
            var t_validate = ValidateStream(cameraHeads, media_helper, settings, profiles, cancellation)
                .ContinueWith(
                x =>
                {
                    if (x.IsCompletedSuccessfully)
                    {
                        (var result, var errorMessage) = x.Result;
                        if (result != CameraConnectionStatus.CameraConnectionStatusConnected)
                        {
                            cts.Cancel();
                            errorMessages.Add(errorMessage);
                            status = result;
                        }
                    }
                    else
                    {
                        cts.Cancel();
                        status = CameraConnectionStatus.CameraConnectionStatusIgnorableError;
                    }
                }
                , CancellationToken.None
                );
            // The four probes run concurrently on the same head objects, each setting different
            // properties (IsPtz, Resolutions, MaxStreams, SnapshotUri/PreviewJPG).
            var t_ptz = GetPTZSupported(cameraHeads, ptz, profiles, cts.Token);
            var t_res = GetAvailableResolutions(cameraHeads, profiles, media_helper, cts.Token);
            var t_maxs = GetMaximumNumberOfStreams(cameraHeads, profiles, media_helper, cts.Token);
            var t_snap = GetSnapshotURL(cameraHeads, media_helper, profiles, settings.DeviceSettings.ConnectionSettings, cts.Token);

            // Waits for the stream check, PTZ, resolution, stream-limit and preview tasks together,
            // so none of them still writes to the heads or messages after the return. A probe that
            // faults or is cancelled leaves the status as found; a caller's cancel still ends as
            // cancelled.
            await Task.WhenAll(t_validate, t_ptz, t_res, t_maxs, t_snap).ContinueWith(_ => { }, CancellationToken.None);
            // Because the WhenAll continuation swallows every outcome, the caller's cancellation
            // is raised again here. It lands in the general catch and is reported as
            // IgnorableError with an "Operation cancelled" message.
            cancellation.ThrowIfCancellationRequested();
        }
        catch (MessageSecurityException)
        {
            // This catch must stay before the CommunicationException one, since
            // MessageSecurityException derives from it.
            status = CameraConnectionStatus.CameraConnectionStatusInvalidCredentials;
            errorMessages.Add("Invalid credentials");
        }
        catch (AuthenticationException)
        {
            status = CameraConnectionStatus.CameraConnectionStatusInvalidCertificate;
            errorMessages.Add("Invalid certificate");
        }
        catch (TimeoutException)
        {
            status = CameraConnectionStatus.CameraConnectionStatusConnectionError;
            errorMessages.Add("Camera is not reachable");
        }
        catch (CommunicationException e)
        {
            // A CommunicationException for an HTTP (400) answer is reported as bad credentials.
            // Any other message (its URL or port may hold 400) is reported as a connection failure.
            if (e.Message.Contains("(400)"))
            {
                status = CameraConnectionStatus.CameraConnectionStatusInvalidCredentials;
                errorMessages.Add("Invalid credentials");
            }
            else
            {
                status = CameraConnectionStatus.CameraConnectionStatusConnectionError;
                errorMessages.Add("Camera is not reachable");
            }
        }
        catch (ArgumentNullException e)
        {
            // The status is left as IgnorableError. This is reached, for example, when settings is
            // null, in which case no heads have been collected.
            errorMessages.Add(e.Message ?? "");
        }
        catch (Exception ex)
        {
            // A wrapped WebException means the endpoint answered but not as an ONVIF service.
            if (ex.InnerException is System.Net.WebException)
            {
                status = CameraConnectionStatus.CameraConnectionStatusInvalidPluginError;
                errorMessages.Add("Device not an Onvif Camera");
            }
            else if (ex is OperationCanceledException)
            {
                status = CameraConnectionStatus.CameraConnectionStatusIgnorableError;
                errorMessages.Add($"Operation cancelled: {ex.Message}");
            }
            else
            {
                status = CameraConnectionStatus.CameraConnectionStatusIgnorableError;
                errorMessages.Add("Internal error");
            }
        }

        // On failure after the heads were read, the returned list still holds those heads,
        // possibly only partly filled in by the probes.
        return Tuple.Create(status, cameraHeads, errorMessages.AsEnumerable());
    }

    /// <summary>
    /// Fetches a snapshot URI and a JPEG preview for each head. It does so only when the media
    /// service reports the snapshot capability as true; a missing capabilities object or a missing
    /// flag counts as unsupported.
    /// </summary>
    private async Task GetSnapshotURL(IEnumerable<CameraHead> cameraHeads, IOnvifMediaHelper media, List<OnvifVideoProfile> profiles, BaseConnectionSettings connectionSettings, CancellationToken cancellation)
    {
        try
        {
            var hasSnapshotCapability = false;

            if ((await media.GetServiceCapabilitiesAsync().WaitAsync(cancellation))?.SnapshotUri is bool hasCapability)
                hasSnapshotCapability = hasCapability;

            if (hasSnapshotCapability)
            {
                // The heads are handled in parallel, and this blocks until all are done. If a head
                // has no profile for its source, First throws. That head's task faults, WaitAll
                // throws once all tasks end, and the outer catch logs the error while the other
                // heads keep their results.
                Task.WaitAll(cameraHeads.Select(head =>
                    Task.Run(
                        async () =>
                        {
                            var profile = profiles.First(profile => profile.SourceToken == head.VideoSourceToken);
                            var token = profile.Token;
                            if (token is not null)
                            {
                                var url = await media.GetSnapshotUriAsync(token);
                                var uriWithHttp = url.WithHttp(connectionSettings);
                                head.SnapshotUri = uriWithHttp.AbsoluteUri;
                                // The preview is cleared first, so it holds bytes only after a 200
                                // response with a JPEG content type.
                                head.PreviewJPG = null;


                                try
                                {
                                    // A separate client is built for each head, with the
                                    // configured user and the PassEnc value as credentials.
                                    using var client = new HttpClient(new HttpClientHandler()
                                    {
                                        Credentials = new NetworkCredential(connectionSettings.User, connectionSettings.PassEnc)
                                    });

                                    // The Host header is set explicitly to the host of the
                                    // rewritten URI.
                                    client.DefaultRequestHeaders.Host = uriWithHttp.Host;

                                    using var response = await client.GetAsync(uriWithHttp, cancellation);

                                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                    {
                                        // The media type is compared case-insensitively, and only
                                        // image/jpeg is stored. Any other image type is logged and
                                        // discarded.
                                        if (response.Content.Headers.ContentType?.MediaType?.ToLowerInvariant() == "image/jpeg")
                                        {
                                            head.PreviewJPG = await response.Content.ReadAsByteArrayAsync(cancellation);
                                        }
                                        else
                                        {
                                            _logger.LogWarning("Snapshot mime type unsupported, got '{got}', expected 'image/jpeg'.", response.Content.Headers.ContentType?.MediaType);

                                            // Only text bodies are read and logged, to help
                                            // diagnose the camera's answer; binary bodies are left
                                            // unread.
                                            if (response.Content.Headers.ContentType?.MediaType?.ToLowerInvariant().StartsWith("text/") is true)
                                            {
                                                string t = await response.Content.ReadAsStringAsync(cancellation);
                                                _logger.LogInformation("{t}", t);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        _logger.LogWarning("Snapshot image request failed with status code {status}.", response.StatusCode);
                                        if (response.Content.Headers.ContentType?.MediaType?.ToLowerInvariant().StartsWith("text/") is true)
                                        {
                                            string t = await response.Content.ReadAsStringAsync(cancellation);
                                            _logger.LogInformation("{t}", t);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Errors are caught per head, so one head's failed download
                                    // does not affect the others.
                                    _logger.LogWarning("Exception while getting snapshot image: {ex}", e);
                                }
                            }
                        }
                        , cancellation
                    )
                ).ToArray(), cancellation);
            }
            else
                _logger.LogInformation("SnapshotUri not supported by this device.");
        }
        catch (Exception e)
        {
            _logger.LogWarning("Exception while getting snapshot URI: {e}", e);
        }
    }

    /// <summary>
    /// Runs on the thread pool; the token only prevents the start. Without a PTZ client every head
    /// keeps IsPtz false. A head becomes PTZ when any PTZ configuration's node token equals the
    /// PtzNodeToken of the first profile for its source. A failure here only faults this task,
    /// which GetHeads ignores.
    /// </summary>
    private static Task GetPTZSupported(IEnumerable<CameraHead> cameraHeads, ServiceReference1.PTZClient? ptz, List<OnvifVideoProfile> profiles, CancellationToken cancellation) => Task.Run(async () =>
    {
        if (ptz is null) return;

        var ptzConfigurations = (await ptz.GetConfigurationsAsync())?.PTZConfiguration ?? [];
        foreach (var head in cameraHeads)
        {
            var profile = profiles.FirstOrDefault(p => p.SourceToken == head.VideoSourceToken);

            if (ptzConfigurations.Any(ptzCfg => ptzCfg.NodeToken == profile?.PtzNodeToken))
                head.IsPtz = true;
        }
    }
    , cancellation);

    /// <summary>
    /// Collects resolutions for all heads concurrently. For each head, every profile of its source
    /// that has both an encoder token and a profile token is queried in parallel.
    /// </summary>
    private async Task GetAvailableResolutions(IEnumerable<CameraHead> cameraHeads, List<OnvifVideoProfile> profiles, IOnvifMediaHelper media, CancellationToken cancellation) => await Task.WhenAll(
        cameraHeads.Select(async (CameraHead head) =>
        {
            // Used as a concurrent set, so a resolution offered by several profiles appears once;
            // the bool value carries no meaning.
            var resolutions = new ConcurrentDictionary<ImageResolution, bool>();

            if (profiles.Count > 0)
            {
                try
                {
                    var tasks = new List<Task>();

                    foreach (var profile in profiles)
                    {
                        if (
                            profile.SourceToken == head.VideoSourceToken
                            && profile.EncoderToken != null
                            && profile.Token != null
                            )
                        {
                            var task = Task.Run(async () =>
                            {
                                var resolutionsList = await media.GetResolutionsAvailableAsync(encoderToken: profile.EncoderToken, profile.Token);

                                foreach (var resolution in resolutionsList)
                                {
                                    resolutions.AddOrUpdate(resolution, true, (x, y) => y);
                                }
                            }, cancellation);

                            tasks.Add(task);
                        }
                    }

                    // When one query fails, the others still finish before the exception arrives
                    // here. The resolutions they returned are kept and the error is only logged.
                    await Task.WhenAll(tasks);
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning("Error getting resolutions: {ex}", ex);
                }
            }

            // Sorted by pixel count, largest first. For example, 1920×1080 (2,073,600) comes
            // before 1280×720 (921,600). A head with no matching profiles gets an empty sequence.
            head.Resolutions = resolutions.Keys.OrderByDescending(x => x.Width * x.Height);
        })
    );

    /// <summary>
    /// Sets MaxStreams from the guaranteed encoder-instance count of the first profile for each
    /// head, using its source configuration token. Heads without such a profile or token keep their
    /// MaxStreams unchanged.
    /// </summary>
    private Task GetMaximumNumberOfStreams(IEnumerable<CameraHead> cameraHeads, List<OnvifVideoProfile> profiles, IOnvifMediaHelper media, CancellationToken cancellation) => Task.Run(async () =>
    {
        var tasks = new List<Task>();

        foreach (var head in cameraHeads)
        {
            var profile = profiles.FirstOrDefault(p => p.SourceToken == head.VideoSourceToken);

            if (profile?.SourceConfigToken is string token)
            {
                var task = Task.Run(async () =>
                {
                    try
                    {
                        var value = await media.GetGuaranteedNumberOfVideoEncoderInstancesAsync(token);

                        head.MaxStreams = value;
                    }
                    catch (Exception e)
                    {
                        _logger?.LogWarning("Failed to get max streams for {token}: {ex}", token, e);

                        // A failed query falls back to a limit of 1 stream.
                        head.MaxStreams = 1;
                    }
                },
                cancellation
                );

                tasks.Add(task);
            }
        }

        await Task.WhenAll(tasks);
    }
    , cancellation);

    /// <summary>
    /// Checks only the first head, through the first profile of that head's source. It returns
    /// Connected once an RTSP connection succeeds. With no heads or no matching profile, the token
    /// is null and IgnorableError is returned without any network call.
    /// </summary>
    async Task<(CameraConnectionStatus, string)> ValidateStream(IEnumerable<CameraHead> cameraHeads, IOnvifMediaHelper media, PluginSettings settings, List<OnvifVideoProfile> profiles, CancellationToken cancellation)
    {
        var token = profiles.FirstOrDefault(profile => profile.SourceToken == cameraHeads.FirstOrDefault()?.VideoSourceToken)?.Token;

        if (token is null) return (CameraConnectionStatus.CameraConnectionStatusIgnorableError, "No video profiles configured");

        try
        {
            var connectionSettings = settings.DeviceSettings.ConnectionSettings;

            // The protocol comes from the first channel's live stream settings, or the enum's
            // default when there are no channels.
            var protocolFormat = settings.ChannelSettings.Values.FirstOrDefault()?.LiveStreamSettings.ProtocolFormat ?? default(PluginProtocolFormat);

            var uri = await media.GetStreamUriAsync(protocolFormat, token);

            // RTP runs over TCP here. The same user and PassEnc credentials are used as for the
            // ONVIF calls.
            var rtspConnectionParameters = new ConnectionParameters(uri.WithRtsp(connectionSettings), new NetworkCredential(connectionSettings.User, connectionSettings.PassEnc))
            {
                RtpTransport = RtspClientSharp.RtpTransportProtocol.TCP
            };

            using var rtspClient = new RtspClientSharp.RtspClient(rtspConnectionParameters);

            // Only the connection is checked; the client is disposed on return without receiving
            // any frames.
            await rtspClient.ConnectAsync(new RtspRequestParams() { Token = cancellation });

            return (CameraConnectionStatus.CameraConnectionStatusConnected, string.Empty);
        }
        catch (Exception ex)
        {
            // InvalidCredentialException here is the System.Security.Authentication type because
            // of the alias at the top of the file.
            if (ex is InvalidCredentialException || ex is MessageSecurityException)
            {
                return (CameraConnectionStatus.CameraConnectionStatusInvalidCredentials, "Invalid credentials");
            }
            // A socket error wrapped inside the exception means the RTSP endpoint could not be
            // reached. Any other error is logged, and its message becomes the reported error.
            if (ex.InnerException is SocketException)
            {
                return (CameraConnectionStatus.CameraConnectionStatusConnectionError, "RTSP stream not reachable");
            }

            _logger.LogWarning("Exception while checking stream connection: {ex}", ex);
            return (CameraConnectionStatus.CameraConnectionStatusIgnorableError, ex.Message);
        }
    }

}
