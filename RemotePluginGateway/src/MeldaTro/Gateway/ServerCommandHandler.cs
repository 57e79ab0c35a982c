using Google.Protobuf.Collections;
using PluginLoader;

using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;

using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.Service;

namespace MeldaTro.Gateway
{
    /// <summary>
    /// Routes plugin commands by their oneof case to the core API, the module map or the image
    /// metadata appender; unknown cases yield MissingImplementation.
    /// </summary>
    public class ServerCommandHandler(
	IGCoreApi selrolix, 
	IPluginMessageHandler pluginMessageHandler, 
	IPluginToModuleMap pluginToModule,
    ImageMetadataAppenderService imageMetadataAppenderService) : IServerCommandHandler
    {
		private readonly IGCoreApi _selrolix = selrolix;
		private readonly IPluginMessageHandler _pluginMessageHandler = pluginMessageHandler;
		private readonly IPluginToModuleMap _pluginToModule = pluginToModule;
        private readonly ImageMetadataAppenderService _imageMetadataAppenderService = imageMetadataAppenderService;

        public Task<PluginLoader.PluginCommandReturnValue> ExecuteServerCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken = default)
		{
			return command.GenericParameterCase switch
			{
				PluginLoader.PluginCommandWrapper.GenericParameterOneofCase.ModuleCommandParams => HandleModuleCommandAsync(command, cancellationToken),
				PluginLoader.PluginCommandWrapper.GenericParameterOneofCase.PluginMessage => HandlePluginMessageAsync(command),
				_ => MissingHandler()
			};
		}

		private Task<PluginLoader.PluginCommandReturnValue> HandleModuleCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			return command.ModuleCommandParams.CommandParamsCase switch
			{
				PluginLoader.ModuleCommandParams.CommandParamsOneofCase.ImageModuleCommandParam => HandleImageModuleCommandAsync(command, cancellationToken),
				PluginLoader.ModuleCommandParams.CommandParamsOneofCase.BaseModuleCommandParam => HandleBaseModuleCommandAsync(command, cancellationToken),
                PluginLoader.ModuleCommandParams.CommandParamsOneofCase.IoModuleCommandParam => HandleIoModuleCommandAsync(command, cancellationToken),
                _ => MissingHandler()
			};
		}

        

        private Task<PluginLoader.PluginCommandReturnValue> HandleBaseModuleCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
        {
            return command.ModuleCommandParams.BaseModuleCommandParam.CommandParamsCase switch
            {
                PluginLoader.Modules.BaseModuleCommandParam.CommandParamsOneofCase.NotifyModuleCreatedParams => HandleNotifyModuleCreated(command, cancellationToken),
                PluginLoader.Modules.BaseModuleCommandParam.CommandParamsOneofCase.ReportSyncStateParams => HandleReportSyncState(command, cancellationToken),
                _ => MissingHandler()
            };
        }

        private async Task<PluginLoader.PluginCommandReturnValue> HandleReportSyncState(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
        {
            // Any state value not listed, for example one added to the enum later, is reported to
            // the core as Unknown.
            var syncState = command.ModuleCommandParams.BaseModuleCommandParam.ReportSyncStateParams.State switch
            {
                PluginLoader.Enums.SyncState.InSync => ReportSyncStateCommand.Types.SyncState.InSync,
                PluginLoader.Enums.SyncState.OutOfSync => ReportSyncStateCommand.Types.SyncState.OutOfSync,
                PluginLoader.Enums.SyncState.ErrorSync => ReportSyncStateCommand.Types.SyncState.ErrorSync,
                PluginLoader.Enums.SyncState.Unknown => ReportSyncStateCommand.Types.SyncState.Unknown,
                _ => ReportSyncStateCommand.Types.SyncState.Unknown,
            };
            
            // Exceptions from the core call are not caught here and surface through the returned
            // task.
            await _selrolix.ReportSyncState(command.Instance.GetValue(), command.ModuleCommandParams.ModuleId.GetValue(), syncState);
            return new PluginLoader.PluginCommandReturnValue
            {
                Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Ok,
            };
        }

        private PluginLoader.PluginCommandReturnValue Failed(string failedMessage)
        {
            return new PluginLoader.PluginCommandReturnValue
            {
                Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotValid,
                InfoMessage = failedMessage
            };
        }

        /// <summary>
        /// Only digital input changes are handled; any other IO command case returns ExecutionError
        /// rather than MissingImplementation.
        /// </summary>
        private async Task<PluginLoader.PluginCommandReturnValue> HandleIoModuleCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
        {
            var commandParamsCase = command.ModuleCommandParams.IoModuleCommandParam.CommandParamsCase;

            switch (commandParamsCase)
            {
                case PluginLoader.Modules.IOModuleCommandParam.CommandParamsOneofCase.OnDigitalInputChangedParams:
                    try
                    {
                        var inputState = command.ModuleCommandParams.IoModuleCommandParam.OnDigitalInputChangedParams.InputState;
                        var inputId = command.ModuleCommandParams.IoModuleCommandParam.OnDigitalInputChangedParams.InputId;
                        var moduleId = command.ModuleCommandParams.ModuleId.GetValue();
                        var pluginId = command.Instance.GetValue();

                        // An empty plugin or module ID is answered with NotValid before anything
                        // is sent to the core.
                        if (pluginId.Equals(System.Guid.Empty))
                            return Failed("Invalid null guid for pluginId id in HandleIoModuleCommandAsync");

                        if (moduleId.Equals(System.Guid.Empty))
                            return Failed("Invalid null guid for moduleId in HandleIoModuleCommandAsync");

                        // Map the InputState from the plugin format to GHub format
                        var mappedInputState = inputState switch
                        {
                            PluginLoader.Enums.DigitalInputState.Active => DigitalInputStateChangedCommand.Types.InputState.Active,
                            PluginLoader.Enums.DigitalInputState.Inactive => DigitalInputStateChangedCommand.Types.InputState.Inactive,
                            PluginLoader.Enums.DigitalInputState.NoSignal => DigitalInputStateChangedCommand.Types.InputState.Nosignal,
                            _ => DigitalInputStateChangedCommand.Types.InputState.Failure
                        };

                        await _selrolix.DigitalInputStateChanged(
                            pluginId,
                            moduleId,
                            inputId,
                            mappedInputState
                        );
                    }
                    catch (Exception e)
                    {
                        return new PluginLoader.PluginCommandReturnValue
                        {
                            Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.ExecutionError,
                            InfoMessage = "Error processing digital input change: " + e.Message
                        };
                    }

                    break;

                default:
                    return new PluginLoader.PluginCommandReturnValue
                    {
                        Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.ExecutionError,
                        InfoMessage = $"Invalid command type in HandleIoModuleCommandAsync: [{commandParamsCase}]"
                    };
            }

            return new PluginLoader.PluginCommandReturnValue
            {
                Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Ok,
            };
        }

        private async Task<PluginLoader.PluginCommandReturnValue> HandleNotifyModuleCreated(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
        {
            var created = command.ModuleCommandParams.BaseModuleCommandParam.NotifyModuleCreatedParams;

            // Submodules are sent with their keys as module IDs and their type names mapped
            // through the same rules as the parent module.
            await _selrolix.ModuleCreatedAsync(command.Instance.GetValue(),
                new PluginModuleInfo
                {
                    ModuleId = command.ModuleCommandParams.ModuleId.GetValue(),
                    ModuleType = ModuleTypeNameToEnum(created.ModuleType),
                    SubModules = { created.Submodules.GetValue().Select(e => new PluginModuleInfo { ModuleId = e.Key, ModuleType = ModuleTypeNameToEnum(e.Value) }) }
                });

            // The mapping is recorded only after the core call completes, so a failing core call
            // leaves the map unchanged.
            _pluginToModule.MapModuleToPlugin(
                command.ModuleCommandParams.ModuleId.GetValue(),
                ModuleTypeNameToEnum(created.ModuleType),
                command.Instance.GetValue());

            return new PluginLoader.PluginCommandReturnValue
            {
                Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Ok,
            };
        }

        private async Task<PluginLoader.PluginCommandReturnValue> HandlePluginMessageAsync(PluginLoader.PluginCommandWrapper command)
        {
            // Every plugin message is also offered to the metadata appender under the returned ID
            // and frame.
            var meta_data_info = await _pluginMessageHandler.HandlePluginMessageAsync(command.PluginMessage);
            _imageMetadataAppenderService.NotifyMetaData(meta_data_info.mcId, meta_data_info.frame);
            return new PluginLoader.PluginCommandReturnValue
            {
                Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented,
            };
        }
        
		/// <summary>
		/// Any unrecognised type name, including an empty one, is treated as an image module.
		/// </summary>
		private static PluginModuleType ModuleTypeNameToEnum(string typeName) => typeName switch
		{
			"IIOModule" => PluginModuleType.Io,
			"IPTZModule" => PluginModuleType.Ptz,
			"IImageModule" => PluginModuleType.Image,
			"IMetadataModule" => PluginModuleType.Metadata,
			_ => PluginModuleType.Image
		};

		private Task<PluginLoader.PluginCommandReturnValue> HandleImageModuleCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			var imageModuleCommandParams = command.ModuleCommandParams.ImageModuleCommandParam;
	
			return imageModuleCommandParams.CommandParamsCase switch
			{
				PluginLoader.Modules.ImageModuleCommandParam.CommandParamsOneofCase.NewImageCommandParam => HandleNewImageCommandAsync(command, cancellationToken),
				PluginLoader.Modules.ImageModuleCommandParam.CommandParamsOneofCase.StreamTaskResponseParams => HandleStreamTaskResponseAsync(command, cancellationToken),
				PluginLoader.Modules.ImageModuleCommandParam.CommandParamsOneofCase.PublishImageStreamParams => HandlePublishImageStreams(command, cancellationToken),
				_ => MissingHandler(),
			};
		}

        /// <summary>
        /// The core call is started but not awaited, so its failures do not reach the reply and the
        /// reply can be sent before the call completes.
        /// </summary>
        private Task<PluginLoader.PluginCommandReturnValue> HandleStreamTaskResponseAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			var streamTaskResponseParams = command.ModuleCommandParams.ImageModuleCommandParam.StreamTaskResponseParams;

            _selrolix.StreamTaskResponseAsync(command.Instance.GetValue(), command.ModuleCommandParams.ModuleId.GetValue(), streamTaskResponseParams.StreamId.GetValue(), streamTaskResponseParams.StreamTag);

			return Task.FromResult(new PluginLoader.PluginCommandReturnValue
			{
				Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented
			});
		}

		private async Task<PluginLoader.PluginCommandReturnValue> HandleNewImageCommandAsync(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			var new_image_command_params = command.ModuleCommandParams.ImageModuleCommandParam.NewImageCommandParam;

			// A missing StreamId is rejected before the image reaches the metadata appender.
			if (new_image_command_params.StreamId == null)
			{
				return new PluginLoader.PluginCommandReturnValue
				{
					Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotValid,
					InfoMessage = "StreamId is null"
				};
			}

            await _imageMetadataAppenderService.NotifyImage(new_image_command_params, command.Instance.GetValue(), command.ModuleCommandParams.ModuleId.GetValue());
			return new PluginLoader.PluginCommandReturnValue
			{
				Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented,
			};
		}

        /// <summary>
        /// The core call is not awaited, and the stream ID projection is lazy, so it is evaluated
        /// by whoever enumerates it.
        /// </summary>
        private Task<PluginLoader.PluginCommandReturnValue> HandlePublishImageStreams(PluginLoader.PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			var streamIds = command.ModuleCommandParams.ImageModuleCommandParam.PublishImageStreamParams.StreamIds;

			_selrolix.PublishImageStreams(command.Instance.GetValue(), command.ModuleCommandParams.ModuleId.GetValue(), streamIds.AsEnumerable().Select(x => x.GetValue()));

			return Task.FromResult(new PluginLoader.PluginCommandReturnValue
			{
				Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented,
			});
		}

		private Task<PluginLoader.PluginCommandReturnValue> MissingHandler()
		{
			return Task.FromResult(new PluginLoader.PluginCommandReturnValue
			{
				Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.MissingImplementation,
			});
		}
    }
}
