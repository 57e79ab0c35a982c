using System.Net;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using CameraStandIn;
using RtspClientSharp;
using RtspClientSharp.RawFrames;
using RtspClientSharp.RawFrames.Video;
using RtspClientSharp.Rtsp;

namespace BackEnd.Tests.Onvif;

public class RtspClientTests
{
    [Fact]
    public async Task ReceivesTheCameraClipAndMetadataOverInterleavedTcp()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var frames = new List<RawFrame>();
        using var client = new RtspClient(new ConnectionParameters(new Uri($"rtsp://127.0.0.1:{camera.RtspPort}/stream1"),
            new NetworkCredential("admin", "secret")) { RequiredTracks = RequiredTracks.Video | RequiredTracks.Metadata });
        // Receives until the clip has gone round once (at most 5 s).
        using var cts = new CancellationTokenSource(5000);
        client.FrameReceived += (_, frame) =>
        {
            lock (frames)
            {
                frames.Add(frame);
                if (frames.OfType<RawH264PFrame>().Count() >= Media.ClipFrames - 1 && frames.OfType<RawXmlFrame>().Any()) cts.Cancel();
            }
        };
        await client.ConnectAsync(new RtspRequestParams());
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.ReceiveAsync(cts.Token));

        lock (frames)
        {
            var parameters = Assert.IsType<RawH264SpsPpsSegment>(frames.First(f => f is RawH264Frame));
            Assert.Equal(new byte[] { 0, 0, 0, 1, 0x67 }, parameters.FrameSegment.Take(5));
            var key = frames.OfType<RawH264IFrame>().First();
            Assert.Equal(Media.Frame(0, 0), key.FrameSegment.Skip(4));
            Assert.True(frames.OfType<RawH264PFrame>().Count() >= Media.ClipFrames - 1);
            var xml = Encoding.UTF8.GetString(frames.OfType<RawXmlFrame>().First().FrameSegment);
            Assert.StartsWith("<?xml", xml);
            Assert.EndsWith("</tt:MetadataStream>\n", xml);
        }
    }

    [Fact]
    public async Task WrongPasswordAndUnreachableHostFailAsTheStreamersExpect()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        using var wrong = new RtspClient(new ConnectionParameters(new Uri($"rtsp://127.0.0.1:{camera.RtspPort}/stream1"), new NetworkCredential("admin", "nope")));
        await Assert.ThrowsAsync<InvalidCredentialException>(() => wrong.ConnectAsync(new RtspRequestParams()));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        using var unreachable = new RtspClient(new ConnectionParameters(new Uri($"rtsp://127.0.0.1:{closedPort}/stream1"), new NetworkCredential("admin", "secret")));
        var e = await Assert.ThrowsAsync<RtspClientException>(() => unreachable.ConnectAsync(new RtspRequestParams()));
        Assert.IsType<SocketException>(e.InnerException);
    }
}
