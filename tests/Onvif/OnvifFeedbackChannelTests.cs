using System.Net;
using System.Net.Sockets;
using CameraStandIn;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk;
using Microsoft.Extensions.Logging.Abstractions;
using static PluginLoader.ConnectionSettingsFeedback.Types;

namespace BackEnd.Tests.Onvif;

public class OnvifFeedbackChannelTests
{
    private static PluginSettings Settings(int port, int rtspPort, string password)
    {
        var settings = PluginSettings.Create();
        settings.DeviceSettings.ConnectionSettings = new() { Host = "127.0.0.1", Port = (uint)port, RTSPPort = (uint)rtspPort, User = "admin", PassEnc = password };
        return settings;
    }

    [Fact]
    public async Task SettingsValidationReportsHeadsAndPreviewOrTheFailure()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var channel = new OnvifFeedbackChannel(NullLogger.Instance);

        var (status, heads, messages) = await channel.GetConnectionFeedbackAsync(Settings(camera.HttpPort, camera.RtspPort, "secret"));
        Assert.True(status == CameraConnectionStatus.CameraConnectionStatusConnected, string.Join("; ", messages));
        var head = Assert.Single(heads);
        Assert.Equal("VideoSource_1", head.VideoSourceToken);
        Assert.True(head.IsPtz);
        Assert.Contains(head.Resolutions.Value, r => r.Width == 64 && r.Height == 48);

        (status, _, _) = await channel.GetConnectionFeedbackAsync(Settings(camera.HttpPort, camera.RtspPort, "wrong"));
        Assert.Equal(CameraConnectionStatus.CameraConnectionStatusInvalidCredentials, status);

        // A closed port whose number holds 400, which an HTTP (400) answer must not be mistaken for.
        var closedPort = Enumerable.Range(40000, 100).First(port =>
        {
            try { var listener = new TcpListener(IPAddress.Loopback, port); listener.Start(); listener.Stop(); return true; }
            catch (SocketException) { return false; }
        });
        (status, _, _) = await channel.GetConnectionFeedbackAsync(Settings(closedPort, closedPort, "secret"));
        Assert.Equal(CameraConnectionStatus.CameraConnectionStatusConnectionError, status);
    }
}
