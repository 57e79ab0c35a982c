using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Threading.Channels;
using GInsights.MessageBroker.Protos;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using MeldaTro.Api.Interfaces;
using MeldaTro.Grpc;
using MeldaTro.Grpc.Client;
using MeldaTro.Grpc.Interfaces;
using MeldaTro.Grpc.LargeMessage;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using PluginLoader;
using Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus;

namespace BackEnd.Tests.Protocol;

/// <summary>The loader's GRPCClient against the gateway's CommandServiceDispatcher over loopback HTTP/2.</summary>
public class CommandServiceLoopbackTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    [Fact]
    public async Task LoaderRegistersAndExchangesCommandsImagesAndMetadata()
    {
        var clients = new LoaderClients();
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 0, o => o.Protocols = HttpProtocols.Http2));
        builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(1));
        builder.Services.AddGrpc();
        builder.Services.AddSingleton<IPluginLoaderClientManager>(clients);
        builder.Services.AddSingleton<IServerCommandHandler, EchoServerCommands>();
        builder.Services.AddSingleton<IMetadataPublisherService, NoMetadataSubscribers>();
        await using var app = builder.Build();
        app.MapGrpcService<CommandServiceDispatcher>();
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        using var channel = GrpcChannel.ForAddress(address);
        var loaderId = Guid.NewGuid();
        var client = new GRPCClient(new RegisterParameters { ClientId = loaderId, Name = "loader" }, channel,
            (command, _) => Task.FromResult(new PluginCommandReturnValue { Status = Status.Success, ReturnValueString = "handled " + command.GenericParameterCase }),
            NullLogger.Instance);

        Assert.True(await client.ConnectAsync());
        var server = await clients.Connected.Task.WaitAsync(Wait);
        Assert.Equal(loaderId, server.Id);
        Assert.Equal("loader", server.Parameters.Name);

        // gateway -> loader on the command stream, answered under the same message id
        var reply = await server.SendCommandAsync(new PluginCommandWrapper { MessageId = 7, PluginListParams = new() }, CancellationToken.None).WaitAsync(Wait);
        Assert.Equal(7u, reply.MessageId);
        Assert.Equal("handled PluginListParams", reply.ReturnValueString);

        // loader -> gateway unary command
        var unary = await client.SendCommandAsync(new PluginCommandWrapper { MessageId = 9, PluginMessage = new() }, Wait);
        Assert.Equal("server saw 9", unary.InfoMessage);

        // images go on the image stream, plugin messages (metadata) on the metadata stream
        var image = new PluginCommandWrapper { ModuleCommandParams = new() { ImageModuleCommandParam = new() { NewImageCommandParam = new() { Image = ByteString.CopyFromUtf8("jpeg") } } } };
        await client.PushImageAsync(image);
        await client.PushImageAsync(new PluginCommandWrapper { PluginMessage = new PluginMessage { Data = ByteString.CopyFromUtf8("frame"), IsEvent = true } });
        Assert.Equal(image, await server.Images.Reader.ReadAsync().AsTask().WaitAsync(Wait));
        var metadata = await server.Metadata.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        Assert.Equal("frame", metadata.PluginMessage.Data.ToStringUtf8());

        await client.StopAsync();
        await app.StopAsync();
    }

    [Fact]
    public async Task LargeMessageIsSentInChunksAndJoinedAgain()
    {
        var message = new PluginCommandWrapper { MessageId = 3, PluginMessage = new PluginMessage { Data = ByteString.CopyFrom(new byte[50_000].Select((_, i) => (byte)i).ToArray()) } };
        var chunks = Channel.CreateUnbounded<LargeMessageChunk>();

        await LargeMessageStreamer.SendAsync(message, 3, (chunk, ct) => chunks.Writer.WriteAsync(chunk, ct).AsTask(), CancellationToken.None, chunkSize: 16_384);
        chunks.Writer.Complete();

        var sent = await chunks.Reader.ReadAllAsync().ToListAsync();
        Assert.Equal(4, sent.Count);
        Assert.True(sent[^1].IsLast);
        Assert.All(sent, c => Assert.Equal(message.CalculateSize(), c.TotalSize));

        var joined = await LargeMessageReceiver.ReceiveAsync(sent.ToAsyncEnumerable(), PluginCommandWrapper.Parser, CancellationToken.None);
        Assert.Equal(message, joined);
    }

    private sealed class EchoServerCommands : IServerCommandHandler
    {
        public Task<PluginCommandReturnValue> ExecuteServerCommandAsync(PluginCommandWrapper command, CancellationToken cancellationToken = default) =>
            Task.FromResult(new PluginCommandReturnValue { Status = Status.Success, MessageId = command.MessageId, InfoMessage = "server saw " + command.MessageId });
    }

    private sealed class NoMetadataSubscribers : IMetadataPublisherService
    {
        public void SubscribeMetadata(ClientInfo info, IServerStreamWriter<MetadataFrame> responseStream, CancellationToken disconnectToken) { }
        public void PushMetadata(MetadataFrame frame) { }
    }

    /// <summary>Stands in for the gateway's client manager (RemotePluginGateway): one loader per id.</summary>
    private sealed class LoaderClients : IPluginLoaderClientManager
    {
        private readonly ConcurrentDictionary<Guid, IPluginLoaderClient> _clients = new();
        public TaskCompletionSource<ConnectedLoader> Connected { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public event ClientConnectedEventHandler? OnBeforeClientConnected;
        public event ClientConnectedEventHandler? OnClientConnected;
        public event ClientDisconnectedEventHandler? OnClientDisconnected;
        public event ClientDisconnectedEventHandler? OnBeforeClientDisconnected;
        public IReadOnlyList<KeyValuePair<Guid, IPluginLoaderClient>> ConnectedClients => _clients.ToList();

        public IPluginLoaderClient ClientConnected(Guid id, RegisterParameters parameters)
        {
            var client = new ConnectedLoader(id, parameters, this);
            _clients[id] = client;
            return client;
        }

        public bool TryGetPluginLoaderClient(Guid id, [NotNullWhen(true)] out IPluginLoaderClient? pluginLoaderClient) =>
            _clients.TryGetValue(id, out pluginLoaderClient);
    }

    /// <summary>Stands in for the gateway's PluginLoaderClient (RemotePluginGateway): keeps the streams the dispatcher hands over.</summary>
    private sealed class ConnectedLoader(Guid id, RegisterParameters parameters, LoaderClients owner) : IPluginLoaderClient
    {
        private readonly CancellationTokenSource _disconnected = new();
        private readonly ConcurrentDictionary<uint, TaskCompletionSource<PluginCommandReturnValue>> _pending = new();
        private readonly TaskCompletionSource<IAsyncStreamWriter<PluginCommandWrapper>> _commands = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public Channel<PluginCommandWrapper> Images { get; } = Channel.CreateUnbounded<PluginCommandWrapper>();
        public Channel<PluginCommandWrapper> Metadata { get; } = Channel.CreateUnbounded<PluginCommandWrapper>();
        public CancellationToken GetDisconnectedCancellationToken => _disconnected.Token;
        public event ClientDisconnectedEventHandler? Disconnected;
        public Guid Id => id;
        public RegisterParameters Parameters => parameters;
        public bool OnConnect() => true;
        public void OnRegister() => owner.Connected.TrySetResult(this);
        public void Disconnect() => _disconnected.Cancel();

        public async Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, CancellationToken cancellation)
        {
            var answer = _pending.GetOrAdd(command.MessageId, _ => new(TaskCreationOptions.RunContinuationsAsynchronously));
            await (await _commands.Task).WriteAsync(command, cancellation);
            return await answer.Task;
        }

        public Task<PluginCommandReturnValue> SendCommandRequireSequenceAsync(PluginCommandWrapper command, Func<PluginCommandReturnValue, bool> validateResponse, CancellationToken cancellation) =>
            SendCommandAsync(command, cancellation);

        public async Task StartCommandLoop(IAsyncStreamWriter<PluginCommandWrapper> outCommandStream, IAsyncStreamReader<PluginCommandReturnValue> returnValueStream, CancellationToken cancellationToken)
        {
            _commands.TrySetResult(outCommandStream);
            await foreach (var returnValue in returnValueStream.ReadAllAsync(cancellationToken))
                _pending.GetOrAdd(returnValue.MessageId, _ => new()).TrySetResult(returnValue);
        }

        public Task StartImageLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation) => Copy(requestStream, Images, cancellation);

        public Task StartMetadataLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation) => Copy(requestStream, Metadata, cancellation);

        private static async Task Copy(IAsyncStreamReader<PluginCommandWrapper> stream, Channel<PluginCommandWrapper> into, CancellationToken cancellation)
        {
            await foreach (var command in stream.ReadAllAsync(cancellation))
                await into.Writer.WriteAsync(command, cancellation);
        }
    }
}
