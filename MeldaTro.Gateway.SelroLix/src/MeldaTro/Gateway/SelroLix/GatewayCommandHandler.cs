/*
 * Routes each incoming GatewayCommand by its oneof case to a private handler and wraps the outcome
 * in a GatewayCommandResult. A handler either calls the plugin gateway, updates a shared map
 * (module-to-media-channel, internal plugin mapping, plugin-to-client) or reads gateway state.
 * Handlers that must await run inside HandleAsync on the thread pool, and the caller blocks on the
 * result, so Handle stays synchronous. Commands built from parsed actions go through the serial
 * dispatcher; every other send goes straight to the gateway. The plugin mapping written by
 * UpdatePluginMapping is the one ReceiveAction later looks up, so actions for a plugin fail as
 * "unknown plugin" until its mapping has arrived.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using GrpcSelroLixMapper.Helper;
using GrpcSelroLixMapper.Mapping;
using PluginLoader;
using PluginLoader.Enums;
using PluginLoader.Modules;
using MeldaTro.Gateway.Api;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.SelroLix.Mapping;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.Service;
using RemotePluginGateway.API;
using RemotePluginGateway.API.Service;
using Guid = System.Guid;
using StreamSelectionBehaviour = PluginLoader.Enums.StreamSelectionBehaviour;

namespace MeldaTro.Gateway.SelroLix;

/*
* Handler for commands between SelroLix and Plugin Gateway. So all messages from G-Core will be passed to this class.
*/
public class GatewayCommandHandler : IGatewayCommandHandler
{
    private IPluginGateway gateway;
    private IGCoreInternalMapping internalMapping;
    private IPluginToClientMap pluginToClient;
    private IActionSchemasService actionSchemasService;
    private ISetupConverterService setupConverter;
    private IGCoreApi selrolix;
    private IModuleToMediaChannelMap moduleToMediaChannel;
    /// <summary>
    /// Used only by HandleReceiveAction. It queues PTZ module commands in order per plugin instance
    /// and sends other commands directly.
    /// </summary>
    private readonly GatewaySerialCommandDispatcher _serialCommandDispatcher;

    public GatewayCommandHandler(IPluginGateway gateway, IGCoreInternalMapping internalMapping,
        IPluginToClientMap pluginToClient, IActionSchemasService actionSchemasService,
        ISetupConverterService setupConverter, IGCoreApi selrolix,
        IModuleToMediaChannelMap moduleToMediaChannel, GatewaySerialCommandDispatcher serialCommandDispatcher)
    {
        this.gateway = gateway;
        this.internalMapping = internalMapping;
        this.pluginToClient = pluginToClient;
        this.actionSchemasService = actionSchemasService;
        this.setupConverter = setupConverter;
        this.selrolix = selrolix;
        this.moduleToMediaChannel = moduleToMediaChannel;
        _serialCommandDispatcher = serialCommandDispatcher;
    }


    /// <summary>
    /// Any exception thrown by a handler becomes a Failure carrying the exception's message,
    /// including exceptions rethrown through GetAwaiter().GetResult(). Examples are a null nested
    /// message or an unknown module type. Any oneof case not listed here, such as an empty command,
    /// returns "missing handler".
    /// </summary>
    public GatewayCommandResult Handle(GatewayCommand command)
    {
        try
        {
            return command.ArgsCase switch
            {
                GatewayCommand.ArgsOneofCase.GetConnectedClients => HandleGetConnectedClients(command),
                GatewayCommand.ArgsOneofCase.HandleStreamTask => HandleHandleStreamTask(command.HandleStreamTask),
                GatewayCommand.ArgsOneofCase.CreatePluginInstance => HandleCreatePluginInstance(
                    command.CreatePluginInstance),
                GatewayCommand.ArgsOneofCase.ResetMeldaTro =>
                    HandleResetMeldaTro(command.ResetMeldaTro),
                GatewayCommand.ArgsOneofCase.ReceiveAction => HandleReceiveAction(command.ReceiveAction),
                GatewayCommand.ArgsOneofCase.GetPluginInstances => HandleGetPluginInstances(command.GetPluginInstances),
                GatewayCommand.ArgsOneofCase.UpdatePluginMapping =>
                    HandleUpdatePluginMapping(command.UpdatePluginMapping),
                GatewayCommand.ArgsOneofCase.UpdatePluginSettings =>
                    HandleUpdatePluginSettings(command.UpdatePluginSettings),
                GatewayCommand.ArgsOneofCase.RemovePluginInstance =>
                    HandleRemovePluginInstance(command.RemovePluginInstance),
                GatewayCommand.ArgsOneofCase.UpdateImageStreamState =>
                    HandleUpdateImageStreamState(command.UpdateImageStreamState),
                GatewayCommand.ArgsOneofCase.NotifySetupChanged => HandleNotifySetupChanged(
                    command.NotifySetupChanged),
                GatewayCommand.ArgsOneofCase.StopPlugin => HandleStopPlugin(command.StopPlugin),
                _ => MissingHandler()
            };
        }
        catch (Exception e)
        {
            return new GatewayCommandResult
            {
                Status = GatewayCommandResult.Types.Status.Failure, Message = e.Message
            };
        }
    }

    /// <summary>
    /// Acknowledges with Success without sending anything to the gateway.
    /// </summary>
    private GatewayCommandResult HandleStopPlugin(StopPluginCommand commandStopPlugin)
    {
        return new GatewayCommandResult()
        {
            Status = GatewayCommandResult.Types.Status.Success,
            StopPlugin = new StopPluginResult()
        };
    }


    /// <summary>
    /// Rebuilds the module-to-media-channel map on every notification, whatever the reason. Only
    /// the Incremental and Initial reasons also read SelroLix global data and import the hardware
    /// setup. Exceptions are turned into a Failure here, before HandleAsync is reached.
    /// </summary>
    private GatewayCommandResult HandleNotifySetupChanged(NotifySetupChangedCommand notifySetupChanged)
    {
        return HandleAsync(async token =>
        {
            try
            {
                // Clearing first keeps channels from an earlier setup out of the map. If an Add
                // throws midway, the map stays partly filled and a Failure is returned.
                moduleToMediaChannel.Clear();
                foreach (var mediaChannel in notifySetupChanged.HardwareSetup.MediaChannels)
                {
                    moduleToMediaChannel.Add(mediaChannel.ModuleId,
                        mediaChannel.ChannelId, (int)mediaChannel.GlobalId, (int)mediaChannel.LocalId);
                }

                if ((notifySetupChanged.Reason == SetupChangeReason.Incremental) ||
                    (notifySetupChanged.Reason == SetupChangeReason.Initial))
                {
                    // Global data must be read before the import, because ImportFromSelroLixSetup
                    // takes it together with the hardware setup.
                    var globalData = await selrolix.ReadAllGlobalData();
                    setupConverter.ImportFromSelroLixSetup(notifySetupChanged.HardwareSetup, globalData);
                }


                return new GatewayCommandResult { Status = GatewayCommandResult.Types.Status.Success };
            }
            catch (Exception e)
            {
                return new GatewayCommandResult { Status = GatewayCommandResult.Types.Status.Failure, Message = e.Message };
            }
        }, CancellationToken.None).GetAwaiter().GetResult();
    }


    /// <summary>
    /// Only Inactive and Active are accepted. Any other state returns a Failure before a command is
    /// built or sent.
    /// </summary>
    private GatewayCommandResult HandleUpdateImageStreamState(UpdateImageStreamStateCommand updateImageStreamState)
    {
        var com = new ImageModuleCommandParam();
        switch (updateImageStreamState.NewState)
        {
            case UpdateImageStreamStateCommand.Types.State.Inactive:
                com.StopImageStreamParams = new StopImageStreamParams { StreamId = (Guid)updateImageStreamState.StreamId };
                break;
            case UpdateImageStreamStateCommand.Types.State.Active:
                com.StartImageStreamParams = new StartImageStreamParams { StreamId = (Guid)updateImageStreamState.StreamId };
                break;
            default:
                return Failure("unknown stream state");
        }

        // The send is not awaited. Success means only that the command was handed to the gateway,
        // not that the plugin applied the new stream state.
        gateway.SendCommandAsync(new PluginCommandWrapper
        {
            Instance = (Guid)updateImageStreamState.PluginId,
            ModuleCommandParams =
                new ModuleCommandParams
                {
                    ModuleId = (Guid)updateImageStreamState.ModuleId,
                    ImageModuleCommandParam = com
                }
        });
        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            UpdateImageStreamState = new UpdateImageStreamStateResult()
        };
    }

    /// <summary>
    /// The gateway's boolean decides between Success and Failure. The null-conditional on PluginId
    /// keeps a missing id from throwing while the failure message is built.
    /// </summary>
    private GatewayCommandResult HandleRemovePluginInstance(RemovePluginInstanceCommand removePluginInstance)
    {
        return
            HandleAsync(async token =>
            {
                var isSuccess = await gateway.RemovePluginInstance(removePluginInstance.PluginId, token);

                if (isSuccess)
                {
                    return new GatewayCommandResult
                    {
                        Status = GatewayCommandResult.Types.Status.Success,
                        RemovePluginInstance = new RemovePluginInstanceResult()
                    };
                }

                return Failure("Unable to remove plugin " + removePluginInstance.PluginId?.Value);

            }, CancellationToken.None).GetAwaiter().GetResult();
    }

    private GatewayCommandResult HandleUpdatePluginSettings(UpdatePluginSettingsCommand updatePluginSettings)
    {
        return HandleAsync(async token =>
        {
            if (token.IsCancellationRequested)
            {
                return Failure("cancelled");
            }

            // Waits for the plugin's return value, passing a predicate that accepts only the
            // Successful status.
            var rs = await gateway.SendCommandRequireSequenceAsync(
                new PluginCommandWrapper
                {
                    Instance = (Guid)updatePluginSettings.PluginId,
                    PluginCommandParams =
                        new PluginCommandParams
                        {
                            UpdateSettingsParams = new UpdatePluginSettingsParams
                            {
                                UpdatedSettings = updatePluginSettings.NewSettings
                            }
                        }
                },
                validateResult: static r =>
                    r.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Successful);
            // MirrorReturnValue turns any other status into a Failure with the plugin's
            // InfoMessage. The UpdatePluginSettings payload below is attached in both cases.
            var res = MirrorReturnValue(rs);
            res.UpdatePluginSettings = new UpdatePluginSettingsResult();
            return res;
        }, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Turns each module into a ModuleSettings, copying its resources field by field, and adds it
    /// to the image, IO or PTZ list that matches its type. An unknown module type throws and Handle
    /// reports it as a Failure. Because UpdatePluginMapping is called only after the loop, a
    /// rejected command leaves the previous mapping untouched.
    /// </summary>
    private GatewayCommandResult HandleUpdatePluginMapping(UpdatePluginMappingCommand updatePluginMapping)
    {
        var mapping = new PluginMapperSettings
        {
            RemotePluginId = updatePluginMapping.PluginId,
        };
        foreach (var module in updatePluginMapping.Modules)
        {
            var moduleParams = new ModuleSettings
            {
                ModuleId = module.ModuleId,
                RemoteModuleType = module.ModuleType
            };
            moduleParams.AssignedRessources.AddRange(module.Resources.Select(e =>
                new RessourceMappingParams
                {
                    GlobalNumber = e.GlobalNumber,
                    SelroLixResourceGuid = e.SelrolixResourceGuid,
                    MappedRessourceType = e.ResourceType,
                    RemoteModuleGuid = e.RemoteGuid,
                    RemoteNumber = e.RemoteNumber,
                    Active = e.Active,
                    Description = e.Description,
                    MappedId = e.MappedId,
                    Name = e.Name
                }).ToList());

            (module.ModuleType switch
            {
                PluginModuleType.Imaging => mapping.ImageModules,
                PluginModuleType.Io => mapping.IOModules,
                PluginModuleType.Ptz => mapping.PTZModules,
                _ => throw new ArgumentOutOfRangeException(nameof(module.ModuleType), "Unknown module type")
            }).Add(moduleParams);
        }

        // Stores the mapping that HandleReceiveAction later fetches with TryGetPluginMapping for
        // this plugin id.
        internalMapping.UpdatePluginMapping(mapping);
        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            UpdatePluginMapping = new UpdatePluginMappingResult()
        };
    }

    /// <summary>
    /// Each entry from EnumeratePluginInstances becomes a PluginInstance, with the key as id and
    /// the value as name. An empty result still gives Success with an empty list.
    /// </summary>
    private GatewayCommandResult HandleGetPluginInstances(GetPluginInstancesCommand getPluginInstances)
    {
        return
            HandleAsync(async _ =>
            {
                var get = await gateway.EnumeratePluginInstances(getPluginInstances.ClientId);

                return new GatewayCommandResult
                {
                    Status = GatewayCommandResult.Types.Status.Success,
                    GetPluginInstances = new GetPluginInstancesResult()
                    {
                        PluginInstances =
                        {
                            get.Select(e => new PluginInstance
                            {
                                PluginId = e.Key,
                                PluginName = e.Value
                            })
                        }
                    }
                };
            }, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Runs a fixed chain: parse the action text against the known action schemas, find the
    /// plugin's mapping, map the action to a plugin command, then dispatch it. Each step that fails
    /// returns its own failure message, and nothing is sent in those cases.
    /// </summary>
    private GatewayCommandResult HandleReceiveAction(ReceiveActionCommand receiveAction)
    {
        ActionStringParser.ActionString? action;
        try
        {
            // Parser exceptions are caught here rather than in Handle, so the message can carry
            // the "could not parse action" prefix.
            action = ActionStringParser.Parse(receiveAction.ActionData, actionSchemasService.ActionInfos);
        }
        catch (Exception e)
        {
            return Failure("could not parse action: " + e.Message);
        }

        if (action == null)
        {
            return Failure("could not parse action (unknown reason)");
        }

        if (!internalMapping.TryGetPluginMapping(receiveAction.PluginId, out var plugin))
        {
            return Failure("unknown plugin");
        }

        var result = ActionToGrpcMapping.AnalyseAndMapAction(plugin, action);
        if (result == null)
        {
            return Failure("unknown action");
        }

        // The dispatcher queues or sends without being awaited. Success is returned before the
        // plugin has run the command.
        _serialCommandDispatcher.SendCommand(result);
        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            ReceiveAction = new ReceiveActionResult()
        };
    }

    /// <summary>
    /// The client is dropped from the plugin-to-client map whether or not it was present, since the
    /// out value and the return are discarded. A reset addressed by ClientId is then sent.
    /// </summary>
    private GatewayCommandResult HandleResetMeldaTro(ResetPluginsCommand resetMeldaTro)
    {
        pluginToClient.TryRemoveClient(resetMeldaTro.ClientId, out _);

        // Not awaited, so the returned Success does not reflect how the plugins answered the
        // reset.
        gateway.SendCommandRequireSequenceAsync(new PluginCommandWrapper
        {
            ClientId = (Guid)resetMeldaTro.ClientId,
            PluginsResetParams = new ResetPluginsParams()
        }, static rs => rs.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Successful);

        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            ResetMeldaTro = new ResetPluginsResult(),
        };
    }

    private GatewayCommandResult HandleCreatePluginInstance(CreatePluginInstanceCommand cmd)
    {
        // The return of CreatePluginInstance is not inspected. Success is returned once the call
        // itself returns.
        gateway.CreatePluginInstance(cmd.ClientId, cmd.PluginName, cmd.PluginId, cmd.PluginConfig);
        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            CreatePluginInstance = new CreatePluginInstanceResult()
        };
    }

    /// <summary>
    /// Unlike UpdateImageStreamState, this awaits the send, so a send exception reaches Handle as a
    /// Failure. Stream selection is always BySocketDelegatedIp, whatever the command holds.
    /// </summary>
    private GatewayCommandResult HandleHandleStreamTask(HandleStreamTaskCommand command)
    {
       return HandleAsync(async token =>
        {
            var com = new PluginCommandWrapper
            {
                Instance = (Guid)command.PluginId,
                ModuleCommandParams = new ModuleCommandParams
                {
                    ModuleId = (Guid)command.ModuleId,
                    ImageModuleCommandParam = new ImageModuleCommandParam
                    {
                        HandleStreamTaskParams = new HandleStreamTaskParams
                        {
                            ImageResolution = new ImageResolution
                            {
                                Width = (int)command.Resolution.Width,
                                Height = (int)command.Resolution.Height,
                            },
                            StreamTask = new StreamTask
                            {
                                StreamTag = command.Tag,
                                AudioActivated = command.AudioActivated,
                                FrameDistanceInMilliseconds = command.FrameDistanceMs,
                                QualityLevel = (uint)command.QualityLevel,
                                StreamSelectionBehaviour = StreamSelectionBehaviour.BySocketDelegatedIp
                            }
                        }
                    }
                }
            };
            await gateway.SendCommandAsync(com);
            return new GatewayCommandResult
            {
                Status = GatewayCommandResult.Types.Status.Success,
                HandleStreamTask = new HandleStreamTaskResult()
            };
        }, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Answers from the gateway's current client list, converting each id to the protobuf Guid with
    /// an explicit cast.
    /// </summary>
    private GatewayCommandResult HandleGetConnectedClients(GatewayCommand command)
    {
        return new GatewayCommandResult
        {
            Status = GatewayCommandResult.Types.Status.Success,
            GetConnectedClients = new GetConnectedClientsResult
            {
                ClientIds =
                {
                    gateway.ConnectedClients.Select(e => (MeldaTro.Gateway.Protobuf.Guid)e)
                }
            }
        };
    }

    private GatewayCommandResult Failure(string message)
    {
        return new GatewayCommandResult { Status = GatewayCommandResult.Types.Status.Failure, Message = message };
    }

    /// <summary>
    /// Checks only the status. The command-specific result payload is left for the caller to
    /// attach.
    /// </summary>
    private GatewayCommandResult MirrorReturnValue(PluginCommandReturnValue rs)
    {
        if (rs.Status != PluginCommandReturnValue.Types.PluginCommandStatus.Successful)
        {
            return Failure("remote command failed: " + rs.InfoMessage);
        }

        return new GatewayCommandResult { Status = GatewayCommandResult.Types.Status.Success };
    }

    private GatewayCommandResult MissingHandler() => Failure("missing handler");
    
    /// <summary>
    /// Runs the handler on a pool thread, so awaits inside it do not resume on the caller's context
    /// while the caller blocks. GetAwaiter().GetResult() at each call site rethrows the original
    /// exception rather than an AggregateException, so Handle sees the real message.
    /// </summary>
    private async Task<GatewayCommandResult> HandleAsync(Func<CancellationToken, Task<GatewayCommandResult>> handler,
        CancellationToken cancellationToken)
    {
        return await Task.Run(async () => await handler.Invoke(cancellationToken), cancellationToken);
    }
}
