/*
 * Executes commands that arrive from the server against the plugin host. HandlePluginCommandAsync
 * extracts the command from its wrapper by reflection, then calls a method either on this handler
 * or on a live plugin instance, depending on the command's instance id. The handler owns a
 * thread-safe map from instance id to plugin. CreateInstance fills that map, while RemoveInstance
 * and ResetMeldaTro dispose instances and empty it. The send and push delegates are handed to
 * every new plugin so it can talk back to the server, and PluginConfig carries a plugin's raw JSON
 * configuration.
 */
using System.Reflection;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using MeldaTro.SharedUtils;
using PluginLoader;
using Version = System.Version;

namespace MeldaTro.MainModule.PluginCommands
{
    public class PluginCommandHandler : IPluginCommandHandler
    {
        private readonly IPluginLoader _pluginLoader;
        /// <summary>
        /// Live plugin instances keyed by their id; commands with a non-empty instance id are
        /// routed to the entry found here.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IRemotePlugin> _meldaTro;
        private readonly ILoggerFactory _loggerFactory;
        private readonly SendCommandDelegate _sendDel;
        private readonly PushCommandDelegate _pushDel;
        private readonly ReflectionHelper _reflectionHelper;
        private readonly ILogger _logger;

        public PluginCommandHandler(IPluginLoader pluginLoader, ILoggerFactory loggerFactory, SendCommandDelegate sendDel, PushCommandDelegate pushDel)
        {
            _pluginLoader = pluginLoader;
            _loggerFactory = loggerFactory;
            _sendDel = sendDel;
            _pushDel = pushDel;
            _reflectionHelper = new ReflectionHelper();
            _meldaTro = new ConcurrentDictionary<Guid, IRemotePlugin>();
            _logger = loggerFactory.CreateLogger<PluginCommandHandler>();
        }

        public async Task<PluginCommandReturnValue> HandlePluginCommandAsync(PluginCommandWrapper wrapper, CancellationToken cancellationToken)
        {
            // The wrapper's oneof case name is used as a property name, so a case named X reads
            // the wrapper's property X; a case with no matching property yields PropertyNotFound.
            var propInfo =
                _reflectionHelper.GetPropertyInfo(typeof(PluginCommandWrapper), wrapper.GenericParameterCase.ToString());
            if (propInfo is null)
            {
                return new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PropertyNotFound
                };
            }

            var command = propInfo.GetValue(wrapper);
            if (command is null)
            {
                return new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.InvalidParameters
                };
            }

            // A missing instance id, or an all-zero Guid, means the command is meant for the
            // handler itself, and the method is looked up on this class by the command's runtime
            // type.
            if (wrapper.Instance is null || wrapper.Instance.GetValue() == Guid.Empty)
            {
                return await ReflectionHelper.InvokeGenericMethodAsync(this,
                    _reflectionHelper.GetMethod(this.GetType(), command.GetType()), command);
            }
            else
            {
                // An id that is not in the map is answered without calling any plugin.
                if (!_meldaTro.TryGetValue(wrapper.Instance.GetValue(), out var plugin))
                {
                    return new PluginCommandReturnValue
                    {
                        Status = PluginCommandReturnValue.Types.PluginCommandStatus.PluginInstanceNotFound
                    };
                }

                return await ReflectionHelper.InvokeGenericMethodAsync(plugin,
                    _reflectionHelper.GetMethod(plugin.GetType(), command.GetType()), command);
            }
        }

        public PluginCommandReturnValue CreateInstance(CreatePluginInstanceParams p)
        {
            // A supplied id makes creation idempotent, since repeating it only re-notifies the
            // existing instance and returns PluginInstancePresent; without an id, a fresh Guid is
            // used, so each such call creates a new instance.
            var pluginGuid = p.PluginId?.GetValue() ?? Guid.NewGuid();
            if (_meldaTro.TryGetValue(pluginGuid, out var plugin))
            {
                plugin.NotifyModules();
                return new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PluginInstancePresent
                };
            }

            _logger.LogDebug("Create plugin instance {type}: {id}", p.PluginName, pluginGuid);

            // A name that matches no DisplayName falls back to an empty RemotePluginInfo; if the
            // loader then returns null, an exception is thrown instead of a status.
            var remotePluginInfo = _pluginLoader.GetRemotePluginInfo().FirstOrDefault(r => r.DisplayName == p.PluginName) ?? new global::Models.PluginLoader.RemotePluginInfo();
            var createdPlugin = _pluginLoader.CreateRemotePluginInstance(remotePluginInfo, pluginGuid, new PluginConfig(p.Json), _sendDel,
                    _pushDel) ?? throw new InvalidOperationException("Plugin could not be instantiated due to an invalid config.");
            createdPlugin.NotifyModules();
            // Added to the map only after creation and notification have succeeded, so a throwing
            // loader leaves no entry behind.
            _meldaTro.TryAdd(pluginGuid, createdPlugin);
            // Blank or whitespace JSON skips the settings update, leaving the instance with only
            // what it received through PluginConfig.
            if (!string.IsNullOrWhiteSpace(p.Json))
            {
                createdPlugin.UpdatePluginSettings(new UpdatePluginSettingsParams
                {
                    UpdatedSettings = p.Json
                });
            }

            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
            };
        }

        public PluginCommandReturnValue EnumeratePluginTypes(EnumeratePluginTypesParams p)
        {
            // NameOnly selects a plain list of plugin names; otherwise the full RemotePluginInfo
            // records are returned.
            return p.NameOnly
                ? new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
                    ReturnValueListString = _pluginLoader.EnumeratePlugins().Wrap()
                }
                : new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
                    ReturnValueListRemotePluginInfo = _pluginLoader.GetRemotePluginInfo().Wrap()
                };
        }

        public PluginCommandReturnValue EnumeratePluginInstances(EnumeratePluginInstancesParams p)
        {
            // Each live instance is asked for its info with default parameters and only its
            // DisplayName is kept, giving a map from instance id to display name.
            return new PluginCommandReturnValue()
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
                ReturnValueDictGuidString = _meldaTro.ToDictionary(kv => kv.Key, kv => kv.Value.GetInfo(new ()).ReturnValueRemotePluginInfo.DisplayName).Wrap()
            };
        }

        public PluginCommandReturnValue RemoveInstance(RemovePluginInstanceParams p)
        {
            // Without an id, a fresh Guid is used, which matches no entry and so yields
            // PluginInstanceNotFound.
            var pluginGuid = p.PluginId?.GetValue() ?? Guid.NewGuid();
            // TryRemove takes the entry out before disposal, so later commands for that id no
            // longer reach it; instances that are not IDisposable are only dropped from the map.
            if (!_meldaTro.TryRemove(pluginGuid, out var plugin))
            {
                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PluginInstanceNotFound
                };
            }

            (plugin as IDisposable)?.Dispose();
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
            };
        }

        public PluginCommandReturnValue ResetMeldaTro(ResetPluginsParams p)
        {
            // ConcurrentDictionary.Values is a snapshot, so each instance present at that moment
            // is disposed before the map is cleared.
            foreach (var pluginInstance in _meldaTro.Values)
            {
                (pluginInstance as IDisposable)?.Dispose();
            }
            _meldaTro.Clear();
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
            };
        }

        public PluginCommandReturnValue GetPublicFile(GetPublicFileParams p)
        {
            // A null result from the loader is reported as PathNotFound rather than as an empty
            // file.
            var file = _pluginLoader.GetPublicFile(p.Path);
            if (file == null)
            {
                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PathNotFound
                };

            }

            return new PluginCommandReturnValue()
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
                ReturnValueGetPublicFileResult = file
            };
        }

        public PluginCommandReturnValue ClientAvailable(ClientAvailableParams p)
        {
            // Carries no data; the Success status is the whole reply.
            return new PluginCommandReturnValue()
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            };
        }

        public async Task<PluginCommandReturnValue> ValidateSettings(ValidateSettingsParams parameters)
        {
            // Validation uses the plugin type's provider rather than a live instance, so no
            // instance needs to exist.
            var provider = _pluginLoader.GetPluginProvider(parameters.PluginType);
            if (provider is null)
            {
                return new PluginCommandReturnValue()
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.PluginNotFound,
                };
            }

            var feedbackChannel = provider.GetFeedbackChannel();

            // A provider without a feedback channel is answered with NotSupported inside the
            // camera feedback, while the outer Status keeps its default value.
            if (feedbackChannel is null)
            {
                return new PluginCommandReturnValue
                {
                    ReturnValueCameraFeedback = new ReturnValueCameraFeedback()
                    {
                        ConnectionSettings = 
                            new ConnectionSettingsFeedback { Status = ConnectionSettingsFeedback.Types.CameraConnectionStatus.NotSupported }
                    }
                };
            }

            // The submitted JSON is merged into the provider's default settings before they are
            // validated.
            var pluginSettings = provider.GetPluginDefaultSettings();
            pluginSettings.MergeWithJson(parameters.Settings);

            // Only the ConnectionSettings section is handled, and any other section throws
            // ArgumentOutOfRangeException instead of returning a status.
            return parameters.Section switch
            {
                global::PluginLoader.Enums.SettingsSection.ConnectionSettings => await ValidateConnectionSettings(feedbackChannel,
                    pluginSettings),
                _ => throw new ArgumentOutOfRangeException(nameof(parameters))
            };
        }

        private static async Task<PluginCommandReturnValue> ValidateConnectionSettings(IFeedbackChannel feedbackChannel,
            IBasePluginSettings pluginSettings)
        {
            // The channel reports a status, the detected camera heads and any error messages;
            // CameraHeads is the length of the returned list, so two heads give CameraHeads 2 and
            // two entries in CameraHeadInformation.
            var (connectionStatus, cameraHeads, errorMessages) = await feedbackChannel.GetConnectionFeedbackAsync(pluginSettings);

            return new PluginCommandReturnValue
            {
                ReturnValueCameraFeedback = new ReturnValueCameraFeedback()
                {
                    ConnectionSettings = new ConnectionSettingsFeedback
                    {
                        Status = connectionStatus,
                        CameraHeads = cameraHeads.Count,
                        ErrorMessages = errorMessages.Wrap(),
                        CameraHeadInformation = { cameraHeads }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Holds the raw JSON passed with a create command and hands it back unchanged whenever the
    /// configuration is requested.
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        private readonly string _config;
        public PluginConfig(string config)
        {
            _config = config;
        }

        public string GetPluginConfiguration()
        {
            return _config;
        }
    }
}
