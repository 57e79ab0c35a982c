using System.IO.Pipelines;
using System.Text;
using CameraStandIn;
using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ServiceReference1;

namespace BackEnd.Tests.Onvif;

public class OnvifMetadataStreamerTests
{
    private class MetadataModule(BaseConnectionSettings connection) : IOnvifMetadataModule
    {
        public Profile Profile { get; set; } = null!;
        public MediaProfile Profile2 { get; set; } = null!;
        public Guid VideoId { get; set; }
        public IStreamSettings StreamSettings { get; set; } = new StreamSettings();
        public ILogger GetLogger() => NullLogger.Instance;
        public BaseConnectionSettings GetConnectionSettings() => connection;
    }

    [Fact]
    public async Task CameraMetadataXmlArrivesWholeOnThePipe()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var connection = new BaseConnectionSettings { Host = "127.0.0.1", Port = (uint)camera.HttpPort, RTSPPort = (uint)camera.RtspPort, User = "admin", PassEnc = "secret" };
        var profile = new MediaProfile { token = "Profile_1", Configurations = new ConfigurationSet { VideoSource = new VideoSourceConfiguration { token = "VSC_1" } } };
        var pipe = new Pipe();
        using var streamer = new OnvifMetadataStreamer(new MetadataModule(connection), Guid.NewGuid(), "metadata", null!, profile, pipe.Writer);

        streamer.StartMetaDataStream();
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var text = "";
        while (!text.Contains("</tt:MetadataStream>"))
        {
            var read = await pipe.Reader.ReadAsync(timeout.Token);
            text += Encoding.UTF8.GetString(read.Buffer);
            pipe.Reader.AdvanceTo(read.Buffer.End);
        }
        // A start while the stream runs waits for it; the stop right after that start ends both.
        streamer.StartMetaDataStream();
        streamer.StopStream();
        using var quiet = new CancellationTokenSource(TimeSpan.FromSeconds(3));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(async () => await pipe.Reader.ReadAsync(quiet.Token));

        Assert.StartsWith("<tt:MetadataStream", text);
        Assert.Contains("Name=\"InputToken\" Value=\"DigitalInput_1\"", text);
        Assert.Contains(camera.Requests, r => r.StartsWith("tr2:GetStreamUri"));
    }
}
