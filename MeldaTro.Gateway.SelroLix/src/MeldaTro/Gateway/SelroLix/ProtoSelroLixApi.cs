/*
 * Translates each gateway core API call into a SelroLixCommand with one payload case set, hands it
 * to the injected executor and converts the SelroLixCommandResult back. Queries return the
 * matching payload or a fallback value, and commands report success as a bool. Notifications
 * ignore the result, while the global-data calls turn a non-success status into a faulted task
 * carrying the result's message. Every method builds its command, makes one executor call and
 * returns, and the only state shared between calls is the executor reference.
 */
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Results;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using System.Threading.Tasks;
using Guid = System.Guid;
using static MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandResult.Types;

using static MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedCommand.Types;
using static MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateCommand.Types;
using static MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedCommand.Types;

namespace MeldaTro.Gateway.SelroLix
{
    /// <summary>
    /// Adapter that turns every core API call into one SelroLixCommand run synchronously on the
    /// executor; each result is wrapped in an already completed ValueTask or Task, so no call here
    /// ever yields.
    /// </summary>
    internal class ProtoSelroLixApi : IGCoreApi
    {
        /// <summary>
        /// Only state held by the class; it is set once in the constructor and every method uses it
        /// for a single synchronous command execution.
        /// </summary>
        private IGCoreCommandExecutor _executor;
        public ProtoSelroLixApi(IGCoreCommandExecutor executor) {
            _executor= executor;
        }

        /// <summary>
        /// Succeeds only when the status is Success and both the GetHardwareInfo payload and its
        /// HardwareInfos list are present; any other combination yields Unavailable, including a
        /// Success result whose payload case is not set.
        /// </summary>
        public ValueTask<OneOf.OneOf<IEnumerable<GetHardwareInfoResultItem>, Unavailable>> EnumerateHardwareInfosAsync(Guid pluginLoaderId)
        {
            var responseCmd = new GetHardwareInfoCommand {
                ClientId= pluginLoaderId
            };
            var cmd= new SelroLixCommand {
                GetHardwareInfo= responseCmd
            };
            var res= _executor.ExecuteSelroLixCommand(cmd);
            var result=res.GetHardwareInfo;
            if(res.Status == Status.Success
                && result is not null && result.HardwareInfos is not null)
            {
                // The repeated protobuf field itself is handed back as the enumerable; no copy is
                // made here.
                return ValueTask.FromResult(OneOf.OneOf<IEnumerable<GetHardwareInfoResultItem>, Unavailable>.FromT0(result.HardwareInfos));
            }
            else
            {
                // A default Unavailable value is converted implicitly to the OneOf, so the failure
                // branch carries no detail about why the call failed.
                Unavailable unavailable=default;
                return ValueTask.FromResult((OneOf.OneOf<IEnumerable<GetHardwareInfoResultItem>, Unavailable>)unavailable);
            }
        }
        /// <summary>
        /// Lock success is reduced to a bool and the result message is dropped, so callers see only
        /// true or false whatever the cause.
        /// </summary>
        public ValueTask<bool> LockSelroLixSetupAsync(string user, string userIP)
        {
            return ValueTask.FromResult(_executor.ExecuteSelroLixCommand(new SelroLixCommand {
                LockSetup = new LockSetupCommand {
                    Host= userIP,
                    User= user,
                }
            }).Status == Status.Success);
        }

        /// <summary>
        /// Unlike the hardware-info query, only the payload's presence is checked; its
        /// HardwareSetup is wrapped as returned, without a null check of its own.
        /// </summary>
        public ValueTask<OneOf.OneOf<HardwareSetup, Unavailable>> ReadConfigurationAsync()
        {
            var res= _executor.ExecuteSelroLixCommand(new SelroLixCommand() {
                GetConfiguration = new GetConfigurationCommand(),
            });
            var configCmd = res.GetConfiguration;
            if(res.Status == Status.Success && configCmd is not null)
            {
                return ValueTask.FromResult(OneOf.OneOf<HardwareSetup, Unavailable>.FromT0(configCmd.HardwareSetup));
            } else
            {
                return ValueTask.FromResult(OneOf.OneOf<HardwareSetup, Unavailable>.FromT1(default));
            }
        }

        public ValueTask<bool> UnlockSelroLixSetupAsync()
        {
            return ValueTask.FromResult(_executor.ExecuteSelroLixCommand(new SelroLixCommand {
                UnlockSetup = new UnlockSetupCommand {}
            }).Status == Status.Success);
        }

        /// <summary>
        /// isReconnect only selects Reconnected over Connected; the result status is not inspected,
        /// so a failed command still completes normally.
        /// </summary>
        public ValueTask ClientConnectedAsync(ClientInfo client, bool isReconnect) {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                ClientConenctionChanged = new ClientConnectionChangedCommand {
                    State = (isReconnect? State.Reconnected : State.Connected),
                    ClientInfo = client
                }
            });
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Only the client id is known on disconnect, so the ClientInfo sent holds just that id,
        /// unlike the full object passed on connect.
        /// </summary>
        public ValueTask ClientDisconnectedAsync(Guid clientId)
        {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                ClientConenctionChanged = new ClientConnectionChangedCommand {
                    State = State.Disconnected,
                    ClientInfo= new ClientInfo() {
                        ClientId=clientId
                    }
                }
            });
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Works like LockSelroLixSetupAsync: the whole setup is pushed in one command and only a
        /// Success status maps to true.
        /// </summary>
        public ValueTask<bool> ApplyConfigurationAsync(HardwareSetup setup) {
            return ValueTask.FromResult(_executor.ExecuteSelroLixCommand(new SelroLixCommand {
                PushConfiguration= new PushConfigurationCommand {
                    HardwareSetup= setup,
                }
            }).Status == Status.Success);
        }

        /// <summary>
        /// The caller's PushImageCommand is attached directly as the payload without being rebuilt,
        /// and the result is not inspected.
        /// </summary>
        public ValueTask PushImageAsync(PushImageCommand image) {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                PushImage = image,
            });
            return ValueTask.CompletedTask;
        }

        public ValueTask StreamTaskResponseAsync(Guid pluginId, Guid moduleId, Guid streamId, string streamTag)
        {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                StreamTaskResponse= new StreamTaskResponseCommand {
                    PluginId= pluginId,
                    ModuleId= moduleId,
                    StreamId=streamId,
                    StreamTag= streamTag,
                } 
            });
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// Returns Task rather than ValueTask. The ids are added one by one because a protobuf
        /// repeated field is read-only and can only be filled through Add. An empty sequence sends
        /// a command with no stream ids.
        /// </summary>
        public Task PublishImageStreams(Guid pluginId, Guid moduleId, IEnumerable<Guid> imageStreams) {
            PublishImageStreamsCommand cmd = new PublishImageStreamsCommand
            {
                PluginId = pluginId,
                ModuleId = moduleId
            };
            imageStreams.ToList().ForEach(
                delegate (Guid imageStream)
                {
                    cmd.StreamIds.Add(imageStream);
                }
            );
            _executor.ExecuteSelroLixCommand(new SelroLixCommand()
            {
                PublishImageStreams = cmd
            });
            return Task.CompletedTask;
        }

        public ValueTask ModuleCreatedAsync(Guid pluginId, PluginModuleInfo module) {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                NotifyModuleCreated = new NotifyModuleCreatedCommand {
                    PluginId = pluginId,
                    Module = module
                }
            });
            return ValueTask.CompletedTask;
        }

        /// <summary>
        /// ByteString.CopyFrom copies the array, so later changes to value do not affect the sent
        /// command.
        /// </summary>
        public ValueTask StoreGlobalData(string key, byte[] value) {
            var res= _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                StoreGlobalData= new StoreGlobalDataCommand{
                    Key = key,
                    Bytes= Google.Protobuf.ByteString.CopyFrom(value),
                }
            });
            if (res.Status!= Status.Success)
            {
                // Failure is returned as a faulted ValueTask rather than thrown, so it surfaces
                // only when the caller awaits; for example, key "a" with message "x" gives "Error
                // storing global data (a):x".
                return ValueTask.FromException(new Exception("Error storing global data (" + key + "):" + res.Message));
            } else
            {
                return ValueTask.CompletedTask;
            }
        }
        public ValueTask<byte[]> ReadGlobalData(string key) {
            var res= _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                ReadGlobalData = new ReadGlobalDataCommand {
                    Key= key,
                }
            });
            if(res.Status!=Status.Success)
            {
                return ValueTask.FromException<byte[]>(new Exception("Error reading global data (" +key + "):"+res.Message));
            } else
            {
                // A missing payload and missing bytes both yield an empty array, so they look the
                // same to the caller as a stored empty value.
                return ValueTask.FromResult(res.ReadGlobalData?.Bytes?.ToByteArray()??[]);
            }
        }

        public ValueTask<KeyValuePair<string, byte[]>[]> ReadAllGlobalData() {
            var res= _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                GetAllGlobalData= new GetAllGlobalDataCommand {}
            });
            if(res.Status!=Status.Success)
            {
                return ValueTask.FromException<KeyValuePair<string, byte[]>[]>(new Exception("Error reading all global data:" + res.Message));
            } else
            {
                // Each entry's Data is copied into a new byte array; a missing payload or list
                // gives an empty array rather than a fault.
                return ValueTask.FromResult(res.GetAllGlobalData?.GlobalData?.Select(e => new KeyValuePair<string, byte[]>(e.Key, e.Data.ToByteArray())).ToArray() ?? []);
            }
        }

        public ValueTask<bool> ClearGlobalData() {
            return ValueTask.FromResult(_executor.ExecuteSelroLixCommand(new SelroLixCommand {
                ClearGlobalData = new ClearGlobalDataCommand {}
            }).Status == Status.Success);
        }

        /// <summary>
        /// A failed status and a missing Infos object are both folded into an empty
        /// ActionInfosWrapper, so callers cannot tell a failure from an empty action list.
        /// </summary>
        public ValueTask<ActionInfosWrapper> GetActionInfos() {
            var res= _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                GetActionInfos = new GetActionInfosCommand{}
            });
            if(res.Status != Status.Success || res.GetActionInfos?.Infos is null)
            {
                return ValueTask.FromResult(new ActionInfosWrapper());
            } else
            {
                return ValueTask.FromResult(res.GetActionInfos.Infos);
            }
        }

        /// <summary>
        /// Called by the mapping loop in ServiceCollectionExtensions for each non-blank action
        /// string; only a Success status maps to true.
        /// </summary>
        public ValueTask<bool> PushAction(string action) {
            return ValueTask.FromResult(_executor.ExecuteSelroLixCommand(new SelroLixCommand {
                PushAction = new PushActionCommand {
                    ActionData = action,
                }
            }).Status == Status.Success);
        }

        /// <summary>
        /// Like the other notifications, the result is not inspected, and the sync state is
        /// forwarded unchanged.
        /// </summary>
        public ValueTask ReportSyncState(Guid pluginId, Guid moduleChannelId, ReportSyncStateCommand.Types.SyncState state) {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                ReportSyncState = new ReportSyncStateCommand {
                    ModuleChannelId = moduleChannelId,
                    PluginId = pluginId,
                    State = state
                }
            });
            return ValueTask.CompletedTask;
        }
        public ValueTask DigitalInputStateChanged(Guid pluginId, Guid moduleChannelId, long inputId, InputState state) {
            _executor.ExecuteSelroLixCommand(new SelroLixCommand {
                DigitalInputStateChanged = new DigitalInputStateChangedCommand {
                    ModuleChannelId = moduleChannelId,
                    PluginId = pluginId,
                    State= state,
                    InputId = (uint)inputId,
                }
            });
            return ValueTask.CompletedTask;
        }
    }
}
