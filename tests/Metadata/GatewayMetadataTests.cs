using System.IO.Compression;
using System.Reflection;
using Alvezo.Metadata;
using GInsights.MessageBroker.Protos;
using Google.Protobuf;
using Grpc.Core;
using Infrastructure.InMemory;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Metadata;
using MeldaTro.Gateway.Metadata.Logging;
using MeldaTro.Gateway.Metadata.Publish;
using MeldaTro.Gateway.Service;
using MeldaTro.Metadata;
using MeldaTro.Metadata.MultiFormat;
using Alvezo.Metadata.MultiFormat;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MetadataFrame = MeldaTro.Metadata.MetadataFrame;

namespace BackEnd.Tests.Metadata;

/// <summary>
/// The gateway's metadata services: extension schemas, the metadata logger and the SubscribeMetadata publisher.
/// </summary>
public class GatewayMetadataTests
{
    private static T At<T>(DataNode.Group group, string key) where T : DataNode
    {
        Assert.True(group.TryGet(key, out T? value));
        return value!;
    }

    private sealed class NoPluginSchemas : IExtensionSchemaCache
    {
        public IReadOnlyList<ExtensionSchema> ExtensionSchemas => [];
        public Task<IReadOnlyList<ExtensionSchema>> GetExtensionSchemasAsync(CancellationToken cancellationToken = default) => Task.FromResult(ExtensionSchemas);
    }

    [Fact]
    public async Task ExtensionSchemas_ListTheBuiltInExtensions_UuidsAsStrings()
    {
        var service = new MetadataService(new NoPluginSchemas(), NullLogger<MeldaTro.Gateway.Api.Service.IMetadataService>.Instance);

        var schemas = await service.GetExtensionSchemasAsync();

        var source = Assert.Single(schemas, s => s.Name == "source");
        var channel = Assert.Single(source.Schema, p => p.Name == "channel");
        Assert.Equal(Alvezo.Apis.MetadataInfo.ValueType.String, channel.Type.Value!.Type);
        Assert.Contains(schemas, s => s.Name == "time");
    }

    [Fact]
    public async Task Logger_WritesEachModulesFramesToItsFile()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var hub = new InMemoryMetadataHub();
        var logger = new MetadataLoggerModule(hub, Options.Create(new MetadataLoggerOptions { Enabled = true, LogDir = dir }), NullLogger<MetadataLoggerModule>.Instance);
        var video = Guid.NewGuid();
        var file = Path.Combine(dir, $"{video:N}.bin");
        using var cts = new CancellationTokenSource();

        var run = logger.MainAsync(cts.Token);
        for (var i = 0; i < 50 && !File.Exists(file); i++)
        {
            await hub.CreateWriter().WriteFrameAsync(new MetadataFrame(MetadataTree.Sample(video: video), false));
            await Task.Delay(50);
        }
        cts.Cancel();
        // the loop ends at its token check or with the cancellation; either way its files are closed
        try { await run; } catch (OperationCanceledException) { }

        using var reader = new MultiFormatReader(new GZipStream(File.OpenRead(file), CompressionMode.Decompress), leaveOpen: false);
        var frame = await reader.ReadFrameAsync();
        Assert.Equal(video, At<DataNode.Uuid>(At<DataNode.Group>(frame!.Data, "source"), "video").Value);
        Directory.Delete(dir, true);
    }

    private sealed class StreamWriter : IServerStreamWriter<GInsights.MessageBroker.Protos.MetadataFrame>
    {
        public readonly TaskCompletionSource<GInsights.MessageBroker.Protos.MetadataFrame> First = new();
        public WriteOptions? WriteOptions { get; set; }
        public Task WriteAsync(GInsights.MessageBroker.Protos.MetadataFrame message) => WriteAsync(message, default);
        public Task WriteAsync(GInsights.MessageBroker.Protos.MetadataFrame message, CancellationToken cancellationToken)
        {
            First.TrySetResult(message);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Hands the frames to the gateway as the loader's event messages for an image module mapped to global number 7
    /// (the gateway's own map, as NotifySetupChanged fills it) and returns the first frame a SubscribeMetadata client gets.
    /// </summary>
    internal static async Task<GInsights.MessageBroker.Protos.MetadataFrame> FirstPublishedFrame(Guid imageModule, params DataNode.Group[] frames)
    {
        var services = new ServiceCollection();
        services.AddMetadataForwarding();
        var sp = services.BuildServiceProvider();
        var publisher = new MetadataPublisherService(NullLogger<MetadataPublisherService>.Instance);
        var module = new MetadataPublisherModule(NullLogger<MetadataPublisherModule>.Instance, sp.GetRequiredService<System.Threading.Channels.ChannelReader<ForwardMetadataItem>>(), publisher);
        var channels = (IModuleToMediaChannelMap)Activator.CreateInstance(typeof(PluginMessageHandler).Assembly.GetType("MeldaTro.Gateway.Service.ModuleToMediaChannelMap")!, true)!;
        channels.Add(imageModule, Guid.NewGuid(), 7, 1);
        var handler = new PluginMessageHandler(new InMemoryMessageBus(), new InMemoryMetadataHub(), channels,
            sp.GetRequiredService<System.Threading.Channels.ChannelWriter<ForwardMetadataItem>>());
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var stream = new StreamWriter();

        _ = module.MainAsync(cts.Token);
        var subscription = Task.Run(() => publisher.SubscribeMetadata(new ClientInfo { Id = Guid.NewGuid(), Name = "subscriber" }, stream, cts.Token));
        await Task.Delay(100);
        foreach (var frame in frames)
        {
            var bytes = new System.Buffers.ArrayBufferWriter<byte>();
            MultiFormatIo.Instance.WriteNode(frame, bytes);
            await handler.HandlePluginMessageAsync(new PluginLoader.PluginMessage { Data = ByteString.CopyFrom(bytes.WrittenSpan), IsEvent = true });
        }

        var first = await stream.First.Task.WaitAsync(cts.Token);
        cts.Cancel();
        await subscription;
        return first;
    }

    [Fact]
    public async Task SubscribeMetadata_ReceivesAPluginsFrameOfAMappedChannel()
    {
        // A frame the loader sends for the image module (a PluginMessage): the gateway adds its channel's global number.
        var imageModule = Guid.NewGuid();
        var frame = await FirstPublishedFrame(imageModule, MetadataTree.Sample(video: imageModule));

        Assert.Equal(imageModule, (Guid)frame.ImageModuleId);
        Assert.True(MultiFormatIo.Instance.TryReadNode(frame.Data.Span, out var node));
        Assert.Equal(7, At<DataNode.Int>(At<DataNode.Group>((DataNode.Group)node!, "gcoremediasource"), "mcglobalno").Value);
    }

    // The core: collects the pushed images.
    public class Core : DispatchProxy
    {
        public readonly List<MeldaTro.Gateway.Protobuf.Internal.PushImageCommand> Images = [];
        protected override object? Invoke(MethodInfo? m, object?[]? a)
        {
            Images.Add((MeldaTro.Gateway.Protobuf.Internal.PushImageCommand)a![0]!);
            return ValueTask.CompletedTask;
        }
    }

    [Fact]
    public async Task ImageMetadataAppender_PushesJpegImagesToTheCoreUnchanged()
    {
        var core = DispatchProxy.Create<IGCoreApi, Core>();
        var appender = ActivatorUtilities.CreateInstance<ImageMetadataAppenderService>(new ServiceCollection().AddOptions().BuildServiceProvider(), new PluginToModuleMap(), core);
        var (plugin, module, stream) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        byte[] jpeg = [0xFF, 0xD8, 0xFF, 0xE0, 0x10, 0x20, 0x30, 0xFF, 0xD9];
        var start = DateTimeOffset.UtcNow;

        for (var i = 0; i < 10; i++)
            await appender.NotifyImage(new PluginLoader.Modules.NewImageCommandParams
            {
                StreamId = stream, Codec = PluginLoader.Enums.ImageCodecType.Jpeg, Image = ByteString.CopyFrom(jpeg),
                PicDateTime = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTimeOffset(start.AddMilliseconds(40 * i))
            }, plugin, module);

        var pushed = ((Core)(object)core).Images;
        Assert.NotEmpty(pushed);
        Assert.All(pushed, image => Assert.Equal(jpeg, image.Image.ToByteArray()));
    }
}
