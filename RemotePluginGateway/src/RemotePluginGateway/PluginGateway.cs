/*
 * Sends plugin commands to connected plugin-loader clients and keeps the plugin-to-client and
 * plugin-to-module maps in step with instance creation and removal. A command goes to a client
 * directly when it carries a client id. When it carries only an instance id, it goes through a
 * dispatcher that resolves the client from the same plugin-to-client map. CreatePluginInstance
 * records that mapping only after the client reports success, and RemovePluginInstance drops it
 * only after a successful remove, so instance-addressed calls work only between those two points.
 * Most sends run under a timeout, and several are bracketed by start and end trace events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Constants;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using MeldaTro.Diagnostics;
using MeldaTro.Diagnostics.EventSources;
using MeldaTro.Gateway.Api.Service;
using RemotePluginGateway.API;
using Models.PluginLoader;
using PluginLoader;
using MeldaTro.Gateway;
using MeldaTro.Gateway.Service;

namespace RemotePluginGateway;

public class PluginGateway : IPluginGateway
{
    private readonly ILogger<PluginGateway> _logger;
    private readonly ICommandScheduler _commandScheduler;
    private readonly IPluginToClientMap _pluginToClient;
    private readonly IPluginToModuleMap _pluginToModule;
    private readonly PluginCommandDispatcher _pluginCommandDispatcher;
    private readonly IPluginLoaderClientManager _pluginLoaderClientManager;
    /// <summary>
    /// Builds a new list of the client manager's keys on each read, so callers get a snapshot that
    /// later connects or disconnects do not change.
    /// </summary>
    public IReadOnlyList<System.Guid> ConnectedClients => _pluginLoaderClientManager.ConnectedClients.Select(e=> e.Key).ToList();

    /// <summary>
    /// Snapshot of the plugin ids currently mapped to a client, meaning instances created through
    /// this gateway and not yet removed.
    /// </summary>
    public IReadOnlyList<System.Guid> PluginInstances => _pluginToClient.PluginIds.ToList();

    public PluginGateway(
        ILogger<PluginGateway> logger, 
        ICommandScheduler commandScheduler, 
        IPluginLoaderClientManager pluginLoaderClientManager, 
        IPluginToClientMap pluginToClient,
        IPluginToModuleMap pluginToModule,
        IPluginLoaderClientManager clientManager)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _commandScheduler = commandScheduler ?? throw new ArgumentNullException(nameof(commandScheduler));
        _pluginLoaderClientManager = pluginLoaderClientManager;
        // The dispatcher shares this gateway's map and client manager, so a mapping recorded by
        // CreatePluginInstance is what lets a later instance-addressed command find its client.
        _pluginCommandDispatcher = new PluginCommandDispatcher(pluginToClient, pluginLoaderClientManager);
        _pluginToClient = pluginToClient;
        _pluginToModule = pluginToModule;
    }

    public void Start()
    {
    }

    public void Stop()
    {
    }

    /// <summary>
    /// Shared path for both public send methods, where the delegate picks the client call. Routing
    /// works like this: ClientId set goes straight to that client; ClientId null with Instance set
    /// goes through the dispatcher; both null yields a GenericError result. For example, ClientId
    /// null and Instance X dispatches by X.
    /// </summary>
    private async Task<PluginCommandReturnValue> SendCommandCoreAsync(
        PluginCommandWrapper command,
        Func<IPluginLoaderClient, PluginCommandWrapper, CancellationToken, Task<PluginCommandReturnValue>> send)
    {
        var clientId = command.ClientId?.GetValue();
        var instanceId = command.Instance?.GetValue();

        // Absent ids are traced as Guid.Empty so the begin and end events carry matching values.
        GatewayIo.Log.BeginSendCommand(
            clientId ?? Guid.Empty,
            instanceId ?? Guid.Empty,
            command.GenericParameterCase.ToString());
        
        // Set only when a direct client send returns Success, so the end event reports false for
        // dispatcher-routed commands and for every error return.
        var success = false;
        try
        {
            // One 10-second limit covers both routes, and the source is disposed only after the
            // awaited call has finished.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(10));

            switch (clientId)
            {
                // This case must come before "not null": a null ClientId without an Instance falls
                // through to default.
                case null when instanceId.HasValue:
                {
                    return await _pluginCommandDispatcher.DispatchAsync(
                        instanceId.Value,
                        command,
                        timeoutCts.Token);
                }
                case not null:
                {
                    // An unknown or disconnected client becomes an error result here, not an
                    // exception.
                    if (!_pluginLoaderClientManager.TryGetPluginLoaderClient(clientId.Value, out var client))
                    {
                        return new PluginCommandReturnValue
                        {
                            Status = PluginCommandReturnValue.Types.PluginCommandStatus.GenericError,
                            InfoMessage = "Client not connected"
                        };
                    }

                    var result = await send(client!, command, timeoutCts.Token);
                    success = result.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Success;
                    return result;
                }
                default:
                {
                    var result = "ClientId not set";
                    return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.GenericError, InfoMessage = result };
                }
            }
        }
        finally
        {
            // The finally block runs on every return and on exceptions, including timeout
            // cancellation, so each begin event gets an end event.
            GatewayIo.Log.EndSendCommand(
                clientId ?? Guid.Empty,
                instanceId ?? Guid.Empty,
                success);
        }
    }


    public Task<PluginCommandReturnValue> SendCommandAsync(
        PluginCommandWrapper command) =>
        SendCommandCoreAsync(command,
            (client, cmd, cancel) => client.SendCommandAsync(cmd, cancel));

    /// <summary>
    /// validateResult is passed through unchanged to the client's sequence-aware send.
    /// </summary>
    public Task<PluginCommandReturnValue> SendCommandRequireSequenceAsync(
        PluginCommandWrapper command,
        Func<PluginCommandReturnValue, bool> validateResult) =>
        SendCommandCoreAsync(command,
            (client, cmd, cancel) =>
                client.SendCommandRequireSequenceAsync(cmd, validateResult, cancel));

    /// <summary>
    /// Asks one client for its plugin types, with NameOnly false. An unknown client yields an empty
    /// list instead of an error. A non-success status is only logged, and the method still returns
    /// whatever list the result holds, or an empty one.
    /// </summary>
    public async Task<IEnumerable<RemotePluginInfo>> EnumeratePluginTypes(Guid clientId)
    {
        var param = new EnumeratePluginTypesParams { NameOnly = false };
        var command = new PluginCommandWrapper
        {
            Instance = Guid.Empty,
            ClientId = clientId, 
            PluginListParams = param
        };

        if (!_pluginLoaderClientManager.TryGetPluginLoaderClient(clientId, out var client))
            return [];
        
        var result = await client!.SendCommandAsync(
            command,
            new CancellationTokenSource(TimeConstants.GrpcMessageTimeout).Token);

        if (result.Status != PluginCommandReturnValue.Types.PluginCommandStatus.Success)
            _logger.LogWarning("EnumeratePluginTypes() returned status {Status}",
                result.Status.ToString());

        return result.ReturnValueListRemotePluginInfo?.GetValue() ?? [];
    }


    [Obsolete]
    public async Task<IDictionary<Guid, string>> EnumeratePluginInstances(Guid clientId)
    {
        var param = new EnumeratePluginInstancesParams();
        var command = new PluginCommandWrapper
        {
            Instance = Guid.Empty,
            ClientId = clientId,
            PluginListInstancesParams = param
        };
        // Goes through the command scheduler rather than the client manager, so this path never
        // checks whether the client is connected.
        var result = await _commandScheduler.SendCommandAsync(
            command, 
            TimeConstants.GrpcMessageTimeout);
        
        return result.ReturnValueDictGuidString?.GetValue() ?? [];
    }


    /// <summary>
    /// Throws InvalidOperationException for an unknown client, unlike the enumerate methods, which
    /// return empty. It returns false when the client reports any non-success status.
    /// </summary>
    public async Task<bool> CreatePluginInstance(
        Guid clientId,
        string pluginName,
        Guid pluginId,
        string config = "")
    {
        var createParam = new CreatePluginInstanceParams
        {
            PluginName = pluginName,
            Json = config,
            PluginId = pluginId
        };

        if (!_pluginLoaderClientManager.TryGetPluginLoaderClient(clientId, out var client))
            throw new InvalidOperationException($"Client not connected: {clientId}");
        
        using var cts = new CancellationTokenSource(TimeConstants.MaxCreatePluginInstanceTimeout);
        // The start event fires only after the client check, so an unknown client throws without
        // any start/end pair.
        ClientIoEventSource.Log.StartCreatePluginInstance(clientId, pluginId, pluginName);
        var success = false;
        try
        {
            var result = await client!.SendCommandAsync(
                new PluginCommandWrapper
                {
                    Instance = Guid.Empty,
                    ClientId = clientId,
                    PluginCreateParams = createParam
                },
                cts.Token);

            if (result.Status != PluginCommandReturnValue.Types.PluginCommandStatus.Success)
                return false;
            
            // Recorded only on success. The dispatcher and RemovePluginInstance look up the client
            // by plugin id, so a failed create leaves nothing for them to find.
            _pluginToClient.MapPluginIdToClient(pluginId, clientId);
            success = true;
            return true;
        }
        finally
        {
            ClientIoEventSource.Log.EndCreatePluginInstance(clientId, pluginId, success);
        }
    }
    public async Task<bool> RemovePluginInstance(
        Guid pluginId, CancellationToken token)
    {
        // The module mapping is dropped before any check, so it is gone even when the method later
        // returns false.
        _pluginToModule.TryRemovePlugin(pluginId, out _);
        
        // This returns false without a trace event when the plugin has no known client or that
        // client is not connected. The plugin-to-client mapping goes once the loader removed it.
        if (!_pluginToClient.TryFindClientId(pluginId, out var clientId) ||
            !_pluginLoaderClientManager.TryGetPluginLoaderClient(clientId, out var client))
            return false;
        
        var removeParam = new RemovePluginInstanceParams { PluginId = pluginId };

        // Cancels when either the caller's token fires or GrpcMessageTimeout elapses, whichever
        // comes first.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(
            token,
            new CancellationTokenSource(TimeConstants.GrpcMessageTimeout).Token);

        var command = new PluginCommandWrapper
        {
            Instance = Guid.Empty,
            ClientId = clientId,
            PluginRemoveParams = removeParam
        };
        
        ClientIoEventSource.Log.StartRemovePluginInstance(clientId, pluginId);
        var result = await client!.SendCommandAsync(command, cts.Token);
        if (result.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Success)
        {
            // The mapping is removed only on success, so after a failed remove the plugin still
            // resolves to its client for a retry.
            _pluginToClient.TryRemovePlugin(pluginId, out _);
            ClientIoEventSource.Log.EndRemovePluginInstance(clientId, pluginId, true);
            return true;
        }
        
        ClientIoEventSource.Log.EndRemovePluginInstance(clientId, pluginId, false);
        return false;
    }

    /// <summary>
    /// Routed by instance id through the dispatcher with no timeout token. Any result whose content
    /// is not a Guid-to-type dictionary, such as a bare error, yields an empty dictionary, which
    /// looks the same as a plugin with no modules.
    /// </summary>
    public async Task<Dictionary<Guid, string>> GetModules(
        Guid pluginId)
    {
        var command = new PluginCommandWrapper
        {
            Instance = pluginId,
            ModuleListParams = new GetPluginModulesParams()
        };
        
        var result = await _pluginCommandDispatcher.DispatchAsync(
            pluginId,
        command,
            CancellationToken.None);
        
        return result.ContentCase == PluginCommandReturnValue.ContentOneofCase.ReturnValueDictGuidType
            ? result.ReturnValueDictGuidType.GetValueWithStringTypes()
            : new Dictionary<Guid, string>();
    }

    /// <summary>
    /// Asks for the ids of modules of one type. Any other content case, including an error result,
    /// comes back as an empty sequence.
    /// </summary>
    public async Task<IEnumerable<Guid>> GetModules(
        Guid pluginId,
        string moduleType)
    {
        var param = new GetPluginModulesParams
        {
            ModuleType = moduleType
        };
        
        var command = new PluginCommandWrapper
        {
            Instance = pluginId,
            ModuleListParams = param
        };

        var result = await _pluginCommandDispatcher.DispatchAsync(
            pluginId,
            command,
            CancellationToken.None);
        
        return result.ContentCase == PluginCommandReturnValue.ContentOneofCase.ReturnValueListGuid
            ? result.ReturnValueListGuid.GetValue()
            : [];
    }
}
