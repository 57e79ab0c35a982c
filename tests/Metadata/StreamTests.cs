using System.IO.Compression;
using MeldaTro.Gateway.Metadata.Logging;
using MeldaTro.Metadata;
using MeldaTro.Metadata.MultiFormat;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace BackEnd.Tests.Metadata;

public class StreamTests
{
    [Fact]
    public async Task HubHandsFramesToEachReaderItsFilterAccepts()
    {
        var hub = new InMemoryMetadataHub();
        var all = hub.CreateReader(AllFilter.Instance);
        var events = hub.CreateReader(EventFilter.Instance);
        var data = new MetadataFrame(MetadataTree.Sample(), false);
        var ev = new MetadataFrame(MetadataTree.Sample(isEvent: true), true);

        var writer = hub.CreateWriter();
        await writer.WriteFrameAsync(data);
        await writer.WriteFrameAsync(ev);

        Assert.Same(data, await all.ReadFrameAsync());
        Assert.Same(ev, await all.ReadFrameAsync());
        Assert.Same(ev, await events.ReadFrameAsync());
        using var nothingMore = new CancellationTokenSource(50);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => events.ReadFrameAsync(nothingMore.Token));
    }

    [Fact]
    public async Task LoggerWritesOneGZipFilePerVideoAndSkipsExcludedOnes()
    {
        var logged = Guid.NewGuid();
        var excluded = Guid.NewGuid();
        var first = MetadataTree.Sample(video: logged);
        var second = MetadataTree.Sample(isEvent: true, video: logged);
        var dir = Path.Combine(Path.GetTempPath(), "mdlog-" + Guid.NewGuid().ToString("N"));
        var options = Options.Create(new MetadataLoggerOptions
        {
            Enabled = true, LogDir = dir,
            FilterMode = MetadataLoggerOptions.LoggingFilterMode.Exclude, FilterModuleIds = [excluded],
        });
        var source = new FrameList(
            new MetadataFrame(first, false),
            new MetadataFrame(MetadataTree.Sample(video: excluded), false),
            new MetadataFrame(second, true));

        try
        {
            await new MetadataLoggerModule(source, options, NullLogger<MetadataLoggerModule>.Instance).MainAsync();

            Assert.Equal([$"{logged:N}.bin"], Directory.GetFiles(dir).Select(Path.GetFileName));
            using var reader = new MultiFormatReader(new GZipStream(File.OpenRead(Path.Combine(dir, $"{logged:N}.bin")), CompressionMode.Decompress), leaveOpen: false);
            var a = await reader.ReadFrameAsync();
            var b = await reader.ReadFrameAsync();
            MetadataTree.AssertSame(first, a!.Data);
            MetadataTree.AssertSame(second, b!.Data);
            Assert.True(b.IsEvent);
            Assert.Null(await reader.ReadFrameAsync());
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    // A source that hands out the given frames and then ends.
    private sealed class FrameList(params MetadataFrame[] frames) : IMetadataSource, IMetadataStreamReader
    {
        private readonly Queue<MetadataFrame> _frames = new(frames);

        public IMetadataStreamReader CreateReader(IMetadataFilter filter) => this;

        public Task<MetadataFrame?> ReadFrameAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(_frames.TryDequeue(out var frame) ? frame : null);
    }
}
