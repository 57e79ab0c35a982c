/*
 * Serves a gRPC command service for remote plugin-loader clients. A client first calls Register.
 * Register checks an API version header and the file version of SelroLixServer.exe, then passes
 * the request to the client manager. The stream methods read the client id from the
 * x-alvezo-client-id header and hand the stream to that registered client's image, metadata or
 * command loop. Each loop is cancelled when the call ends or the client disconnects. Unary
 * commands go straight to the server command handler, with event tracing around them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GInsights.MessageBroker.Protos;
using Grpc.Core;
using GHub.Identity.Api.Filters;
using Microsoft.Extensions.Logging;
using Models;
using MeldaTro.Api.Constants;
using MeldaTro.Api.Interfaces;
using MeldaTro.Diagnostics;
using MeldaTro.Grpc.Interfaces;
using PluginLoader;
using Version = System.Version;

namespace MeldaTro.Grpc;

[AuthorizePermission(Permissions.System.RemotePlugin)]
public class CommandServiceDispatcher : CommandServiceDefinitions.CommandServiceDefinitionsBase
{
    private readonly ILogger<CommandServiceDispatcher> _logger;
    private readonly IPluginLoaderClientManager _pluginLoaderClientManager;
    private readonly IServerCommandHandler _serverCommandHandler;
    private readonly IMetadataPublisherService _publisher;

    public CommandServiceDispatcher(
            ILogger<CommandServiceDispatcher> logger,
            IPluginLoaderClientManager pluginLoaderClientManager,
            IServerCommandHandler serverCommandHandler,
            IMetadataPublisherService publisher)
    {
        _logger = logger;
        _pluginLoaderClientManager = pluginLoaderClientManager;
        _serverCommandHandler = serverCommandHandler;
        _publisher = publisher;
    }

    public override async Task<PluginCommandReturnValue> UnaryCommand(PluginCommandWrapper wrapper, ServerCallContext context)
    {
        // Stays Guid.Empty when tracing is off, so the header is only parsed when an event will be
        // written. A missing or unparsable header also leaves it empty.
        Guid clientId = Guid.Empty;
        if (ClientIoEventSource.Log.IsEnabled())
        {
            TryGetClientId(context, out clientId);
            ClientIoEventSource.Log.ReceiveCommand(clientId, wrapper.MessageId, wrapper.GenericParameterCase.ToString());
        }

        // Passes the call's cancellation token so an aborted RPC can stop the command. The
        // handler's result is returned unchanged.
        var result = await _serverCommandHandler.ExecuteServerCommandAsync(wrapper, context.CancellationToken);

        if (ClientIoEventSource.Log.IsEnabled())
        {
            // Tracing is checked again because its state may have changed while the command ran.
            // If it was only enabled now, clientId is still Guid.Empty.
            ClientIoEventSource.Log.SendCommandResult(clientId, wrapper.MessageId, result.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Success);
        }

        return result;
    }

    public override async Task<Uuid> ImageStream(IAsyncStreamReader<PluginCommandWrapper> requestStream, ServerCallContext context)
    {
        // GetClient throws InvalidOperationException for a missing header or an unregistered id,
        // which fails the call before any streaming starts.
        var client = GetClient(context);
        var shutdownToken = client.GetDisconnectedCancellationToken;

        // Linking both tokens stops the loop when the RPC is cancelled or the client disconnects,
        // whichever comes first.
        var tokenSource= CancellationTokenSource.CreateLinkedTokenSource(shutdownToken, context.CancellationToken);
        await client.StartImageLoop(requestStream, tokenSource.Token);

        // The reply carries no id. It only marks that the image loop has returned.
        return Guid.Empty;
    }

    public override async Task<Uuid> MetadataStream(IAsyncStreamReader<PluginCommandWrapper> requestStream, ServerCallContext context)
    {
        var client = GetClient(context);
        var shutdownToken = client.GetDisconnectedCancellationToken;

        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownToken, context.CancellationToken);

        await client.StartMetadataLoop(requestStream, tokenSource.Token);
        return Guid.Empty;
    }

    public override Task PluginCommandStream(IAsyncStreamReader<PluginCommandReturnValue> requestStream, IServerStreamWriter<PluginCommandWrapper> responseStream, ServerCallContext context)
    {
        var client = GetClient(context);
        var shutdownToken = client.GetDisconnectedCancellationToken;

        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(shutdownToken, context.CancellationToken);
        // Returned without awaiting, so the RPC stays open exactly as long as the command loop
        // task runs.
        return client.StartCommandLoop(responseStream, requestStream, tokenSource.Token);
    }

    public override Task<Uuid> Register(RegisterParameters request, ServerCallContext context)
    {
        try
        {
            _logger.LogInformation("Registering client {clientId}", request.ClientId.GetValue());

            // The header must equal FirstGrpcApiVersion in "D" format, ignoring case. A missing
            // header gives null and is refused.
            var version = context.RequestHeaders.GetValue("G-Remote-Api");
            if ((!CheckClientVersion(version)))
            {
                _logger.LogError("Connection refused: Unsupported G-Remote-Api version: {Version}", version ?? "missing");
                // Refusals return marker ids instead of throwing, so the client learns the reason
                // from the returned value.
                return Task.FromResult<Uuid>(GuidConstants.ErrorGrpcApiVersion);
            }

            var version2 = GetSelroLixVersion();
            if (version2 != null && version2 < new Version(8,1,0)
                && version2 != new Version(2,0,0,63))
            {
                _logger.LogError("Connection refused: Using MeldaTro requires G-Core 8.1 or later.");
                return Task.FromResult<Uuid>(GuidConstants.SelroLix81Required);
            }

            // The peer address from the call context overwrites whatever the client sent before
            // the request reaches the manager.
            request.Peer = context.Peer;
            var client = _pluginLoaderClientManager.ClientConnected(request.ClientId.GetValue(), request);

            // If the manager returns null, the caller gets Guid.Empty and OnRegister is never
            // called.
            if (client != null)
            {
                client.OnRegister();
                return Task.FromResult<Uuid>(client.Id);
            }

            return Task.FromResult<Uuid>(Guid.Empty);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception - failed to register client {clientId}", request.ClientId.GetValue());

            // Rethrown after logging so gRPC still reports the failure to the caller.
            throw;
        }
    }
    private static bool CheckClientVersion(string version)
    {
        var apiVersion = GuidConstants.FirstGrpcApiVersion.ToString("D");
        return string.Equals(version, apiVersion, StringComparison.OrdinalIgnoreCase);
    }    
    
    public override Task SubscribeMetadata(ClientInfo request, IServerStreamWriter<MetadataFrame> responseStream, ServerCallContext context)
    {
        // Returns a completed task right after handing the stream and call token to the publisher.
        _publisher.SubscribeMetadata(request, responseStream, context.CancellationToken);
        return Task.CompletedTask;
    }

    private Version? GetSelroLixVersion()
    {
        // Uses the parent of the assembly's directory. For example, base/bin/x.dll resolves to
        // base/SelroLixServer.exe. If either parent is missing, the path is relative to the
        // current directory.
        var basePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.Parent?.FullName ?? string.Empty;
        var fileName = Path.Combine(basePath, "SelroLixServer.exe");

        if (File.Exists(fileName))
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
            return new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
        }

        _logger.LogWarning("G-Core not found at location {path}", fileName);
        return null;
    }

    private static bool TryGetClientId(ServerCallContext context, out Guid clientId)
    {
        // A value that does not parse as a Guid is treated like a missing header. In both cases
        // clientId is set to Guid.Empty.
        var entry = context.RequestHeaders.Get("x-alvezo-client-id");
        if (entry is not null && Guid.TryParse(entry.Value, out clientId))
        {
            return true;
        }

        clientId = Guid.Empty;
        return false;
    }

    private IPluginLoaderClient GetClient(ServerCallContext context)
    {
        if (!TryGetClientId(context, out var clientId) ||
            !_pluginLoaderClientManager.TryGetPluginLoaderClient(clientId, out var client))
        {
            throw new InvalidOperationException("Client is not registered");
        }

        return client;
    }
}
