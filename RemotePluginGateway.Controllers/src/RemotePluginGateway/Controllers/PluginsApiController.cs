/*
 * Handles plugin management requests by calling three injected services and turning their
 * discriminated-union results into typed endpoint results. The plugin service owns the plugin
 * records, and each write is followed by a matching settings-store step. Deletes remove settings
 * only for plugins that were actually removed, and creates write default settings once a plugin
 * has been added. Reads and validations pull stored settings. Each union case is matched to a
 * result, with error responses built through ErrorResponseExtensions, and the controller keeps no
 * state beyond the service references.
 */
using GHub.Identity.Api.Filters;
using GHub.Metadata.Api.Rest.Headers;
using Alvezo.Apis.RemotePluginManagement;
using Models.PluginLoader;
using OneOf;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Controllers.Util;
using MeldaTro.Gateway.Api.Results;

namespace RemotePluginGateway.Controllers
{
    /// <summary>
    /// The AuthorizePermission filter requires Administrate rights on the given permission id
    /// before any action of this controller runs.
    /// </summary>
    [AuthorizePermission("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", PermissionType.Administrate)]
    public class PluginsApiController : IPluginsController
    {
        private readonly IPluginService _pluginService;
        private readonly IPluginSettingsService _pluginSettingsService;
        private readonly IPluginLoaderService _pluginLoaderService;

        public PluginsApiController(IPluginService pluginService, IPluginSettingsService pluginSettingsService, IPluginLoaderService pluginLoaderService)
        {
            _pluginService = pluginService;
            _pluginSettingsService = pluginSettingsService;
            _pluginLoaderService = pluginLoaderService;
        }

        /// <summary>
        /// DeletePlugin returns one of three cases: all ids removed (T0), some removed (T1, whose
        /// Items are the removed ids), or none. Settings cleanup runs before the result is mapped,
        /// and the "none" case leaves settings untouched. For the partial case the response lists
        /// the requested ids missing from Items: ids [a,b,c] with Items [a,c] gives NotFound [b]
        /// and OutOf 3.
        /// </summary>
        public async Task<DeletePluginsResult> DeletePluginsAsync(List<Guid> ids, CancellationToken cancellationToken = default)
        {
            var result = await _pluginService.DeletePlugin(ids);
            switch (result)
            {
                case { IsT0: true }:
                    _pluginSettingsService.DeleteSettings(ids);
                    break;
                case { IsT1: true, AsT1: var some }:
                    _pluginSettingsService.DeleteSettings(some.Items);
                    break;
            }

            return result.Match<DeletePluginsResult>(
                all => DeletePluginsResult.Deleted,
                some => DeletePluginsResult.PartialSuccess(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.pluginLoadGuid_not_found,
                    new ErrorBodyDto
                    {
                        NotFound = ids.Where(id => !some.Items.Contains(id)).ToList(),
                        OutOf = ids.Count
                    })),
                none => DeletePluginsResult.NoMorePluginToBeDeletedExists(
                    ErrorResponseExtensions.ToErrorResponse(ErrorStatusDto.plugin_with_id_not_found))
            );
        }

        /// <summary>
        /// A null pluginLoaderId is passed to the service unchanged. A NotFound result is reported
        /// as plugin_loader_not_connected rather than an empty list. Plugins are sorted by Name,
        /// ascending only for SortingOrderDto.ascending and descending for any other value. The
        /// spread materialises the ordered sequence before it goes into the result.
        /// </summary>
        public async Task<GetAllPluginsResult> GetAllPluginsAsync(SortingOrderDto sorting, Guid? pluginLoaderId, CancellationToken cancellationToken = default)
        {
            OneOf<IEnumerable<PluginDto>, OneOf.Types.NotFound> plugins = await _pluginService.GetPluginByLoader(pluginLoaderId);
            return plugins.Match<GetAllPluginsResult>(
                instances => GetAllPluginsResult.OK([.. sorting == SortingOrderDto.ascending
                    ? instances.OrderBy(e => e.Name)
                    : instances.OrderByDescending(e => e.Name)]),
                notFound => GetAllPluginsResult.PluginLoaderNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.plugin_loader_not_connected))
            );
        }

        /// <summary>
        /// Wraps the single id in a one-element list for the bulk DeletePlugin call. Both the "all"
        /// and the "some" case count as deleted, and settings are removed with DeletePluginSettings
        /// for this id rather than the list-based DeleteSettings.
        /// </summary>
        public async Task<DeletePluginResult> DeletePluginAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var result = await _pluginService.DeletePlugin([id]);
            switch (result)
            {
                case { IsT0: true }:
                case { IsT1: true }:
                    _pluginSettingsService.DeletePluginSettings(id);
                    break;
            }

            return result.Match<DeletePluginResult>(
                all => DeletePluginResult.Deleted,
                some => DeletePluginResult.Deleted,
                none => DeletePluginResult.PluginNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.plugin_with_id_not_found))
            );
        }

        /// <summary>
        /// GetPluginResult.OK is passed as a method group for the found case. NotFound maps to
        /// plugin_with_id_not_found.
        /// </summary>
        public async Task<GetPluginResult> GetPluginAsync(Guid id, CancellationToken cancellationToken = default)
        {
            OneOf<PluginDto, OneOf.Types.NotFound> result = await _pluginService.GetPluginByPluginId(id);
            return result.Match(
                GetPluginResult.OK,
                notFound => GetPluginResult.PluginNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.plugin_with_id_not_found))
            );
        }

        /// <summary>
        /// The settings service is synchronous, so the result is wrapped in a completed task. A
        /// null from GetSettings (called with true here, false in ValidateSettingsByIDAsync) is
        /// reported as plugin not found.
        /// </summary>
        public Task<GetPluginSettingsResult> GetPluginSettingsAsync(Guid id, CancellationToken cancellationToken = default)
        {
            PluginSettingsDto? settings = _pluginSettingsService.GetSettings(id, true);
            if (settings is not null)
            {
                return Task.FromResult(GetPluginSettingsResult.OK(settings));
            }

            return Task.FromResult(GetPluginSettingsResult.PluginNotFound(ErrorResponseExtensions.ToErrorResponse(
                ErrorStatusDto.plugin_with_id_not_found)));
        }

        /// <summary>
        /// A null body is rejected before the store is touched. When ReplaceSettings returns false
        /// the response is plugin not found. On success the settings are read back, so the response
        /// shows what was stored. A null on that read-back throws InvalidOperationException instead
        /// of returning an empty response.
        /// </summary>
        public Task<UpdatePluginSettingsResult> UpdatePluginSettingsAsync(Guid id, PluginSettingsDto? pluginSettings, CancellationToken cancellationToken = default)
        {
            if (pluginSettings is null)
            {
                return Task.FromResult(UpdatePluginSettingsResult.BadRequest);
            }

            bool success = _pluginSettingsService.ReplaceSettings(id, pluginSettings);
            if (success)
            {
                PluginSettingsDto settings = _pluginSettingsService.GetSettings(id, true)
                    ?? throw new InvalidOperationException("Settings are null although update was successful");
                return Task.FromResult(UpdatePluginSettingsResult.SettingsUpdated(settings));
            }

            return Task.FromResult(UpdatePluginSettingsResult.PluginNotFound(ErrorResponseExtensions.ToErrorResponse(
                ErrorStatusDto.plugin_with_id_not_found)));
        }

        /// <summary>
        /// Looks up the connected loader and takes the first plugin type whose DisplayName equals
        /// the requested Type. If the loader is not connected or no type matches, factoryName
        /// becomes an empty string and AddPlugin is still called, so the plugin service decides the
        /// outcome. A null name becomes an empty string before GetUniquePluginDisplayName is
        /// applied.
        /// </summary>
        public async Task<CreatePluginResult> CreatePluginAsync(Guid pluginLoaderId, CreatePluginRequestDto? pluginsPostRequest, CancellationToken cancellationToken = default)
        {
            if (pluginsPostRequest is null)
            {
                return CreatePluginResult.BadRequest;
            }

            RemotePluginInfo? remotePluginInfo = (await _pluginLoaderService.GetConnectedPluginLoaderInfo(pluginLoaderId))?.PluginTypes.Values.FirstOrDefault(pluginInfo => pluginInfo.DisplayName == pluginsPostRequest.Type);
            string factoryName = remotePluginInfo?.FactoryName ?? string.Empty;
            string name = _pluginSettingsService.GetUniquePluginDisplayName(pluginsPostRequest.Name ?? string.Empty);

            AddPluginResult result = await _pluginService.AddPlugin(pluginLoaderId, factoryName, name);
            // Default settings are created only when the plugin was added. If that step does not
            // return its first case, the request ends with InternalServerError.
            if (result is { IsT0: true, AsT0: var plugin })
            {
                CreateDefaultSettingsResult settingsResult = await _pluginSettingsService.CreateDefaultPluginSettings(pluginLoaderId, plugin.Id, factoryName, name);
                if (settingsResult is { IsT0: false })
                {
                    return CreatePluginResult.InternalServerError;
                }
            }

            // Each of the four failure cases maps to PluginLoaderNotFound, with a different
            // status. The instance-limit case carries MaxCount, and the timeout case echoes the
            // requested Type.
            return result.Match<CreatePluginResult>(
                CreatePluginResult.Created,
                overflow => CreatePluginResult.PluginInstanceLimitExceeded(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.instances_for_plugin_exceeded,
                    new ErrorBodyDto
                    {
                        MaxCount = overflow.MaxCount
                    })),
                notFound => CreatePluginResult.PluginLoaderNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.plugin_loader_not_connected)),
                unknown => CreatePluginResult.PluginLoaderNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.plugin_info_req_timeout,
                    new ErrorBodyDto
                    {
                        Type = pluginsPostRequest.Type
                    })),
                unavailable => CreatePluginResult.PluginLoaderNotFound(ErrorResponseExtensions.ToErrorResponse(
                    ErrorStatusDto.RepositoryUnavailable))
            );
        }

        /// <summary>
        /// AddPluginBulk returns the plugins it created plus a list of errors. Each created plugin
        /// carries "FactoryName" and "Settings" entries in AdditionalProperties, which this loop
        /// consumes and then removes so they do not appear in the response. The first failed
        /// default-settings creation returns InternalServerError at once, and later plugins in the
        /// list are not processed.
        /// </summary>
        public async Task<CreatePluginBulkResult> CreatePluginBulkAsync(List<PluginBulkCreateItemDto> createPluginBulkRequest, CancellationToken cancellationToken = default)
        {
            if (createPluginBulkRequest is null)
            {
                return CreatePluginBulkResult.BadRequest;
            }

            var (plugins, errors) = await _pluginService.AddPluginBulk(createPluginBulkRequest);
            foreach (PluginDto plugin in plugins)
            {
                string factoryName = plugin.AdditionalProperties["FactoryName"] as string ?? string.Empty;
                PluginSettingsDto? settings = plugin.AdditionalProperties["Settings"] as PluginSettingsDto;
                // Defaults are written first, and then any supplied settings replace them through
                // UpdatePluginSettingsAsync, whose result is not checked. The null-forgiving Value
                // assumes every created plugin has a LoaderId.
                CreateDefaultSettingsResult settingsResult = await _pluginSettingsService.CreateDefaultPluginSettings(plugin.LoaderId!.Value, plugin.Id, factoryName, plugin.Name);
                if (settingsResult is { IsT0: false })
                {
                    return CreatePluginBulkResult.InternalServerError;
                }

                if (settings is not null)
                {
                    await UpdatePluginSettingsAsync(plugin.Id, settings, cancellationToken);
                }
                plugin.AdditionalProperties.Remove("FactoryName");
                plugin.AdditionalProperties.Remove("Settings");
            }

            // When errors exist, the successfully created plugins are still returned next to the
            // errors, so callers can see which items succeeded.
            if (errors.Any())
            {
                return CreatePluginBulkResult.NotAllPluginsCreated(new PluginBulkErrorResponseDto
                {
                    SucceededPlugins = plugins,
                    Errors = errors
                });
            }

            return CreatePluginBulkResult.Created(plugins);
        }

        /// <summary>
        /// ValidateSettings yields feedback, NotFound, Unknown, or an Error holding a string pair.
        /// The pair's first item becomes the body Status and its second is stored under
        /// "InfoMessage". NotFound and Unknown both map to PluginTypeNotFound, with the statuses
        /// plugin_loader_not_connected and plugin_info_req_timeout.
        /// </summary>
        public async Task<ValidateSettingsResult> ValidateSettingsAsync(Guid pluginLoaderId, string type, SettingsSectionDto section, PluginSettingsDto? settings, CancellationToken cancellationToken = default)
        {
            if (settings is null)
            {
                return ValidateSettingsResult.BadRequest;
            }

            OneOf<CameraFeedbackDto, OneOf.Types.NotFound, OneOf.Types.Unknown, OneOf.Types.Error<(string, string)>> result = await _pluginSettingsService.ValidateSettings(pluginLoaderId, type, section, settings);
            return result.Match(
                feedback => ValidateSettingsResult.ValidationSucceeded(feedback),
                notFound => ValidateSettingsResult.PluginTypeNotFound(new ErrorResponseDto
                {
                    Status = ErrorStatusDto.plugin_loader_not_connected
                }),
                unknown => ValidateSettingsResult.PluginTypeNotFound(new ErrorResponseDto
                {
                    Status = ErrorStatusDto.plugin_info_req_timeout
                }),
                error => ValidateSettingsResult.InvalidGatewayStatus(new ErrorResponseDto()
                {
                    Status = ErrorStatusDto.validation_failed,
                    Body = new ErrorBodyDto()
                    {
                        Status = result.AsT3.Value.Item1,
                        AdditionalProperties = new Dictionary<string, object>()
                        {
                            ["InfoMessage"] = result.AsT3.Value.Item2
                        }
                    }
                })
            );
        }

        /// <summary>
        /// Missing stored settings give BadRequest, not PluginNotFound. A missing plugin and a
        /// plugin without a loader id both give PluginNotFound with plugin_loader_not_connected.
        /// Settings are read with false here, unlike the true used by the get and update endpoints.
        /// </summary>
        public async Task<ValidateSettingsByIDResult> ValidateSettingsByIDAsync(Guid id, SettingsSectionDto section, CancellationToken cancellationToken = default)
        {
            PluginSettingsDto? settings = _pluginSettingsService.GetSettings(id, false);
            if (settings is null)
            {
                return ValidateSettingsByIDResult.BadRequest;
            }

            OneOf<PluginDto, OneOf.Types.NotFound> result = await _pluginService.GetPluginByPluginId(id);
            if (result.IsT1)
            {
                return ValidateSettingsByIDResult.PluginNotFound(new ErrorResponseDto
                {
                    Status = ErrorStatusDto.plugin_loader_not_connected
                });
            }

            // The property pattern checks that LoaderId has a value and binds it in one step, so
            // the validation call gets a non-nullable Guid.
            if (result.AsT0.LoaderId is not { } pluginLoaderId)
            {
                return ValidateSettingsByIDResult.PluginNotFound(new ErrorResponseDto
                {
                    Status = ErrorStatusDto.plugin_loader_not_connected
                });
            }

            // Validation uses the plugin's stored Type, with the null-forgiving operator assuming
            // it is set. The result is mapped differently from ValidateSettingsAsync: NotFound
            // gives plugin_with_id_not_found, and Unknown gives a plain BadRequest.
            OneOf<CameraFeedbackDto, OneOf.Types.NotFound, OneOf.Types.Unknown, OneOf.Types.Error<(string, string)>> validateResult = await _pluginSettingsService.ValidateSettings(pluginLoaderId, result.AsT0.Type!, section, settings);
            return validateResult.Match(
                feedback => ValidateSettingsByIDResult.ValidationSucceeded(feedback),
                notFound => ValidateSettingsByIDResult.PluginNotFound(new ErrorResponseDto
                {
                    Status = ErrorStatusDto.plugin_with_id_not_found
                }),
                unknown => ValidateSettingsByIDResult.BadRequest,
                error => ValidateSettingsByIDResult.InvalidGatewayStatus(new ErrorResponseDto()
                {
                    Status = ErrorStatusDto.validation_failed,
                    Body = new ErrorBodyDto()
                    {
                        Status = validateResult.AsT3.Value.Item1,
                        AdditionalProperties = new Dictionary<string, object>()
                        {
                            ["InfoMessage"] = validateResult.AsT3.Value.Item2
                        }
                    }
                })
            );
        }
    }
}
