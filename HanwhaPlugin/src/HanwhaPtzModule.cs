/*
 * Drives Hanwha area zoom over the device's HTTP CGI interface, on top of the inherited ONVIF PTZ
 * module. Initialization and area-zoom requests may run channel discovery. Discovery reads the
 * device's channel count and probes each channel's PTZ settings, keeping the first channel that
 * answers without an error. Area zoom builds a rectangle around the given point and sends it to
 * ptzcontrol.cgi, using the discovered channel or, failing that, the configured one. The
 * discovered channel and the last-attempt time are instance fields shared by the init path and the
 * background zoom tasks.
 */
using Microsoft.Extensions.Logging;
using PluginLoader.Enums;
using MeldaTro.Lib.Onvif;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace HanwhaPlugin;

public class HanwhaPtzModule : OnvifPtzModule<HanwhaPluginIndividualSettings>
{
    /// <summary>
    /// Null until discovery succeeds; once set it takes precedence over the configured area-zoom
    /// channel.
    /// </summary>
    private int? _discoveredPtzChannel;
    /// <summary>
    /// Discovery runs at most once per five seconds. The timestamp starts at MinValue, so the first
    /// attempt is never throttled.
    /// </summary>
    private static readonly TimeSpan _discoveryCooldown = TimeSpan.FromSeconds(5);
    private DateTime _lastDiscoveryAttempt = DateTime.MinValue;

    protected override async Task OnInitializePtzAsync()
    {
        // Cleared before base initialization so a re-initialized module forgets an earlier channel
        // and discovers again.
        _discoveredPtzChannel = null;

        await base.OnInitializePtzAsync();

        // Discovery runs only if base initialization set _initialized and the individual settings
        // opt in.
        if (_initialized)
        {
            if (_individualSettings?.EnablePtzDiscovery == true)
            {
                await DiscoverPtzChannelAsync();
            }
        }
    }

    protected override void OnCameraAreaZoom(float x, float y, ZoomDirection direction, int rectangleWidth, int rectangleHeight, int width, int height)
    {
        if (!_initialized || RuntimeData == null || width == 0 || height == 0)
        {
            return;
        }

        // The HTTP work runs on the thread pool without being awaited, so the caller returns at
        // once. Exceptions are caught and logged inside the task.
        _ = Task.Run(async () =>
        {
            try
            {
                // While no channel is known, each zoom retries discovery, subject to the
                // five-second cooldown.
                if (!_discoveredPtzChannel.HasValue && _individualSettings?.EnablePtzDiscovery == true)
                {
                    await DiscoverPtzChannelAsync();
                }

                var conn = PluginSettings.DeviceSettings.ConnectionSettings;
                uint port = conn.UseHTTPS ? conn.HTTPSPort : conn.Port;
                string scheme = conn.UseHTTPS ? "https" : "http";
                string baseUrl = $"{scheme}://{conn.Host}:{port}";

                using var handler = new HttpClientHandler();
                handler.Credentials = new NetworkCredential(conn.User, conn.PassEnc);
                if (conn.AllowNoCertificate)
                {
                    handler.ServerCertificateCustomValidationCallback = delegate { return true; };
                }

                using var client = new HttpClient(handler);

                // The default ZoomDirection value sends Type=1x; every other direction sends
                // ZoomIn.
                string type = direction == default(ZoomDirection) ? "1x" : "ZoomIn";
                // The rectangle is centred on (x, y), and the half sizes use integer division
                // before the float addition. For example, x=100.7 and rectangleWidth=41 give a
                // half width of 20, so X1=(int)80.7=80 and X2=(int)120.7=120.
                int x1 = (int)(x - rectangleWidth / 2);
                int x2 = (int)(x + rectangleWidth / 2);
                int y1 = (int)(y - rectangleHeight / 2);
                int y2 = (int)(y + rectangleHeight / 2);

                int channel = _discoveredPtzChannel ?? _individualSettings.HanwhaAreaZoomChannelID;
                string url = $"{baseUrl}/stw-cgi/ptzcontrol.cgi?msubmenu=areazoom&action=control" +
                            $"&Type={type}&Channel={channel}&X1={x1}&X2={x2}&Y1={y1}&Y2={y2}&TileWidth={width}&TileHeight={height}";

                HttpResponseMessage response = await client.GetAsync(url);
                // A non-success status is only logged, with no retry.
                if (!response.IsSuccessStatusCode)
                {
                    Logger?.LogWarning($"Hanwha AreaZoom: Request failed. StatusCode: {response.StatusCode}");
                }
                else
                {
                    Logger?.LogDebug($"Hanwha AreaZoom: Using channel {channel}");
                }
            }
            catch (Exception e)
            {
                Logger?.LogError(e, "Error in Hanwha area zoom.");
            }
        }, _cancellationTokenSource.Token);
    }

    private async Task DiscoverPtzChannelAsync()
    {
        // The cooldown applies whether or not the previous attempt succeeded, because the
        // timestamp is written before any request is made.
        if (DateTime.UtcNow - _lastDiscoveryAttempt < _discoveryCooldown)
        {
            return;
        }

        _lastDiscoveryAttempt = DateTime.UtcNow;

        try
        {
            var conn = PluginSettings.DeviceSettings.ConnectionSettings;
            uint port = conn.UseHTTPS ? conn.HTTPSPort : conn.Port;
            string scheme = conn.UseHTTPS ? "https" : "http";
            string baseUrl = $"{scheme}://{conn.Host}:{port}";

            using var handler = new HttpClientHandler();
            handler.Credentials = new NetworkCredential(conn.User, conn.PassEnc);
            if (conn.AllowNoCertificate)
            {
                handler.ServerCertificateCustomValidationCallback = delegate { return true; };
            }

            using var client = new HttpClient(handler);

            var channels = await GetChannelsAsync(client, baseUrl);

            // Channels are probed in ascending order and the first PTZ-capable one wins. If none
            // qualifies, _discoveredPtzChannel keeps its value, which is null after
            // initialization.
            foreach (var channel in channels)
            {
                if (await ChannelSupportsPtzAsync(client, baseUrl, channel))
                {
                    _discoveredPtzChannel = channel;
                    Logger?.LogInformation($"Hanwha PTZ: Discovered PTZ-capable channel: {channel}");
                    return;
                }
            }

            Logger?.LogWarning("Hanwha PTZ: No PTZ-capable channel found, using configured value");
        }
        catch (Exception e)
        {
            Logger?.LogWarning(e, "Hanwha PTZ: Channel discovery failed, using configured value");
        }
    }

    private async Task<List<int>> GetChannelsAsync(HttpClient client, string baseUrl)
    {
        var channels = new List<int>();

        try
        {
            HttpResponseMessage response = await client.GetAsync($"{baseUrl}/init-cgi/pw_init.cgi?msubmenu=statuscheck&action=view");
            response.EnsureSuccessStatusCode();

            string content = await response.Content.ReadAsStringAsync();
            // The reply is scanned as key=value lines. A line such as MaxChannel=4 yields channels
            // 0 through 3, and Trim strips a trailing carriage return from the value.
            string[] lines = content.Split('\n');

            foreach (var line in lines)
            {
                if (line.StartsWith("MaxChannel", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = line.Split(['='], StringSplitOptions.None);
                    if (parts.Length > 1 && int.TryParse(parts[1].Trim(), out int maxChannel))
                    {
                        channels.AddRange(Enumerable.Range(0, maxChannel));
                        // Returning here means MaxChannel=0 yields an empty list rather than the
                        // fallback channel 0.
                        return channels;
                    }
                }
            }

            // When no MaxChannel line parses, or when the request throws, channel 0 is the only
            // candidate.
            if (channels.Count == 0)
            {
                Logger?.LogDebug("Hanwha PTZ: Using fallback channel");
                channels.AddRange([0]);
            }
        }
        catch (Exception e)
        {
            Logger?.LogDebug(e, "Hanwha PTZ: Channel query failed, using fallback");
            channels.AddRange([0]);
        }

        return channels;
    }

    private async Task<bool> ChannelSupportsPtzAsync(HttpClient client, string baseUrl, int channel)
    {
        try
        {
            HttpResponseMessage response = await client.GetAsync($"{baseUrl}/stw-cgi/ptzconfig.cgi?msubmenu=ptzsettings&action=view&Channel={channel}");

            // A channel counts as PTZ-capable only if the request succeeds and the body lacks
            // "Error Code" in any letter case. A thrown request also counts as not capable.
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }

            string content = await response.Content.ReadAsStringAsync();
            bool hasPtz = !content.Contains("Error Code", StringComparison.InvariantCultureIgnoreCase);

            Logger?.LogDebug($"Hanwha PTZ: Channel {channel} PTZ support: {hasPtz}");

            return hasPtz;
        }
        catch (Exception e)
        {
            Logger?.LogDebug(e, $"Hanwha PTZ: Failed to query PTZ capability for channel {channel}");
            return false;
        }
    }
}
