using System.Buffers;
using Alvezo.Metadata;
using Alvezo.Metadata.MultiFormat;
using Alvezo.Metadata.MultiFormat.Formats;
using MeldaTro.Metadata;
using MeldaTro.Metadata.MultiFormat;

namespace BackEnd.Tests.Metadata;

public class SerializationTests
{
    [Theory]
    [InlineData(MultiFormatIo.FormatIds.CompactBinary)]
    [InlineData(MultiFormatIo.FormatIds.DirectMemoryPackBinary)]
    [InlineData(MultiFormatIo.FormatIds.DirectMemoryPackWithCompression)]
    public void EveryFormatRoundTripsEveryNodeKind(byte formatId)
    {
        var frame = MetadataTree.Sample();
        var buffer = new ArrayBufferWriter<byte>();

        MultiFormatIo.Instance.WriteNode(frame, buffer, formatId);

        Assert.Equal(formatId, buffer.WrittenSpan[0]);
        Assert.True(MultiFormatIo.Instance.TryReadNode(buffer.WrittenSpan, out var back));
        MetadataTree.AssertSame(frame, back);
    }

    [Fact]
    public void CodedStreamAndGZipPackRoundTrip()
    {
        var frame = MetadataTree.Sample();
        var coded = new ArrayBufferWriter<byte>();
        new CodedStreamWriter(coded).Write(frame);
        Assert.True(new CodedStreamReader().TryRead(coded.WrittenSpan, out var fromCoded, out var rest));
        Assert.True(rest.IsEmpty);
        MetadataTree.AssertSame(frame, fromCoded);

        var zipped = new ArrayBufferWriter<byte>();
        DirectMemoryPackWithCompression.Instance.WriteNode(frame, zipped, CompressionMode.GZip);
        Assert.True(DirectMemoryPackWithCompression.Instance.TryReadNode(zipped.WrittenSpan, out var fromZip));
        MetadataTree.AssertSame(frame, fromZip);
    }

    [Fact]
    public void UnknownFormatOrTruncatedDataIsRejected()
    {
        var buffer = new ArrayBufferWriter<byte>();
        MultiFormatIo.Instance.WriteNode(MetadataTree.Sample(), buffer);

        Assert.False(MultiFormatIo.Instance.TryReadNode(buffer.WrittenSpan[..^3], out _));
        Assert.False(MultiFormatIo.Instance.TryReadNode([9, 1, 2], out _));
        Assert.False(MultiFormatIo.Instance.TryReadNode([], out _));
        // an int, or a list's element count, cut off after its type byte
        Assert.False(new CodedStreamReader().TryRead([2], out _, out _));
        Assert.False(new CodedStreamReader().TryRead([8, 0x81], out _, out _));
    }

    [Fact]
    public async Task FrameWriterAndReaderKeepFramesAndEventFlags()
    {
        var first = MetadataTree.Sample();
        var second = MetadataTree.Sample(isEvent: true);
        using var stream = new MemoryStream();
        using (var writer = new MultiFormatWriter(stream, leaveOpen: true))
        {
            await writer.WriteFrameAsync(new MetadataFrame(first, false));
            await writer.WriteFrameAsync(new MetadataFrame(second, true));
        }

        stream.Position = 0;
        using var reader = new MultiFormatReader(stream, leaveOpen: true);
        var a = await reader.ReadFrameAsync();
        var b = await reader.ReadFrameAsync();

        Assert.False(a!.IsEvent);
        Assert.True(b!.IsEvent);
        MetadataTree.AssertSame(first, a.Data);
        MetadataTree.AssertSame(second, b.Data);
        Assert.Null(await reader.ReadFrameAsync());
    }
}
