/*
 * Contract for plugin and module settings: create, read, replace, delete and validate. It also
 * builds default settings from a loader's plugin type and provides unique display names. Create,
 * replace and single deletes report success as a bool. Default creation returns
 * CreateDefaultSettingsResult, whose cases are Success, NotFound, Unknown and Error<string>.
 */
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.Api.Results;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Util;

namespace RemotePluginGateway.API.Service;

public interface IPluginSettingsService
{
    bool CreateSettings(Guid id, PluginSettingsDto content);

    Task<CreateDefaultSettingsResult> CreateDefaultPluginSettings(
        Guid pluginLoaderId,
        Guid pluginId,
        string pluginType,
        string pluginName);

    Task<CreateDefaultSettingsResult> CreateDefaultModuleSettings(
        Guid pluginLoaderId,
        Guid pluginId,
        Guid moduleId,
        string pluginType,
        ModuleTypeDto moduleType);

    /// <summary>
    /// maskSensitiveData defaults to true, so a caller must pass false explicitly to get unmasked
    /// values.
    /// </summary>
    PluginSettingsDto GetSettings(Guid id, bool maskSensitiveData = true);

    bool ReplaceSettings(Guid id, PluginSettingsDto content);

    string GetUniquePluginDisplayName(string pluginName);

    bool DeletePluginSettings(Guid pluginId);

    bool DeleteModuleSettings(Guid moduleId);

    /// <summary>
    /// Bulk delete outcome: All, None, or Some&lt;Guid&gt; wrapping a collection of Guids.
    /// </summary>
    OneOf<All, Some<Guid>, None> DeleteSettings(IReadOnlyCollection<Guid> ids);

    /// <summary>
    /// Validation result: camera feedback, NotFound, Unknown, or an error carrying an ErrorCode and
    /// Message tuple.
    /// </summary>
    Task<OneOf<CameraFeedbackDto, NotFound, Unknown, Error<(string ErrorCode, string Message)>>> ValidateSettings(
        Guid pluginLoaderId, string pluginType, SettingsSectionDto section, PluginSettingsDto settings);
}
