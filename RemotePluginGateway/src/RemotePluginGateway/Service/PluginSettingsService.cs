/*
 * Stores and edits settings for remote plugins and their channel modules through the repositories
 * of the data service, and asks connected plugin loaders for default settings and settings
 * validation. Creating or replacing settings writes the plugin-level record first and then runs a
 * shared module step. That step sets module flags and display names, renames the matching media
 * channels, and writes per-module settings whose missing Recording and Live video profiles are
 * filled from stored ones. Default settings come from the loader's description of the plugin type:
 * they are parsed through the plugin SDK, and then individual-settings sections are copied from
 * the raw JSON. Outcomes are returned as booleans or OneOf unions such as NotFound, Unknown and
 * Error.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using PluginLoader;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Util;
using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway.Module;
using MeldaTro.Sdk.Utils;
using MeldaTro.Sdk;

namespace RemotePluginGateway.Service;

public class PluginSettingsService : IPluginSettingsService
{
    /// <summary>
    /// Property names in the loader's raw default-settings JSON. GetDefaultSettings uses them to
    /// reach DeviceSettings.IndividualSettings and the per-index ChannelSettings entries.
    /// </summary>
    private const string PluginSettingsSectionField = "DeviceSettings";
    private const string IndividualSettingsSectionField = "IndividualSettings";
    private const string ChannelSettingsSectionField = "ChannelSettings";

    private readonly IDataService _dataService;
    private readonly IPluginLoaderService _loaderService;

    private readonly IPluginLoaderClientManager _pluginLoaderClientManager;

    public PluginSettingsService(IDataService dataService, IPluginLoaderService loaderService,
        IPluginLoaderClientManager pluginLoaderClientManager)
    {
        _dataService = dataService;
        _loaderService = loaderService;
        _pluginLoaderClientManager = pluginLoaderClientManager;
    }

    /// <summary>
    /// Returns true only if both the plugin settings record was created and every module write
    /// succeeded. The module step still runs when the create fails.
    /// </summary>
    public bool CreateSettings(Guid pluginId, PluginSettingsDto content)
    {
        var dbPluginSettings = content.ToDbPluginSettings(pluginId);

        //update modules/media channels
        var modules = _dataService.ModulesRepository.FindByPluginId(pluginId).ToList();
        // Modules that have no channel entry in the request get an empty display name and have PTZ
        // and metadata switched off. Modules that have an entry take its flags here, and
        // UpdateModuleSettings then renames them.
        modules.ForEach(x =>
        {
            var channelSettings = content.ChannelSettings.Find(e => e.ImageModuleId == x.Id);

            if (channelSettings is null)
            {
                x.DisplayName = string.Empty;
            }
            x.UsePTZ = channelSettings?.PtzControl ?? false;
            x.SendMetaData = channelSettings?.SendMetaData ?? false;
        });
        _dataService.ModulesRepository.UpdateMany(modules);

        var pluginSettingsCreated = _dataService.SettingsRepository.Create(dbPluginSettings) is not null;
        // The new plugin name is passed as the old name, so both name arguments of the
        // display-name update are the same value.
        var moduleSettingsCreated = UpdateModuleSettings(pluginId, content, content.DeviceSettings.Essentials?.PluginName);

        return pluginSettingsCreated && moduleSettingsCreated;
    }

    /// <summary>
    /// Builds one new settings record per channel entry, merged with the stored record of the same
    /// module, or with null when none exists. It then updates modules and media channels and writes
    /// both lists, succeeding only if each UpdateMany reports as many writes as items.
    /// </summary>
    private bool UpdateModuleSettings(Guid pluginId, PluginSettingsDto content, string oldPluginName)
    {
        var oldModuleSettings = _dataService.PluginModuleSettingsRepository.FindByPluginId(pluginId).ToList();
        var newModuleSettings = content.ChannelSettings.Select(e => e.ToDbModuleSettings(pluginId, oldModuleSettings.Find(x => x.ModuleId == e.ImageModuleId))).ToList();
        // Rereads the stored settings, limited to the modules named in the request, so that
        // missing video profiles can be taken from the stored state.
        var updatedModules = _dataService.PluginModuleSettingsRepository.FindByPluginId(pluginId)
                                                                        .Where(e => newModuleSettings.Any(x => e.ModuleId == x.ModuleId))
                                                                        .ToList();
        
        // Must run before the write at the end of this method, because it adds profiles to the new
        // settings in place.
        EnsureVideoProfilesComplete(updatedModules, newModuleSettings);
        
        //update modules/media channels
        var modules = _dataService.ModulesRepository.FindByPluginId(pluginId).ToList();
        foreach (var mod in modules)
        {
            var channelSettings = content.ChannelSettings.Find(e => e.ImageModuleId == mod.Id);
            if (channelSettings is not null && mod is not null)
            {
                // Find the media channel by the module's current display name before the rename below
                // overwrites it; afterwards this lookup would no longer match.
                // SingleOrDefault throws if two channels of the module share that name.
                var mediaChannel = _dataService.MediaChannelRepository.All().SingleOrDefault(mc => mc.ModuleId == mod.Id && mc.DisplayName == mod.DisplayName);
                if (mediaChannel is not null)
                {
                    mediaChannel.DisplayName = DisplayNameUtil.UpdateMediaChannelDisplayName(channelSettings.Name, oldPluginName, content.DeviceSettings.Essentials?.PluginName, mod.LocalId);
                    _dataService.MediaChannelRepository.Update(mediaChannel);
                }

                mod.UsePTZ = channelSettings.PtzControl;
                mod.SendMetaData = channelSettings.SendMetaData;
                // The media channel and the module receive the same computed name, which keeps the
                // display-name lookup above matching on the next update.
                mod.DisplayName = DisplayNameUtil.UpdateMediaChannelDisplayName(channelSettings.Name, oldPluginName, content.DeviceSettings.Essentials?.PluginName, mod.LocalId);
            }
        }
        // Modules without a channel entry are written back unchanged and still count. For example,
        // if there are 3 modules and UpdateMany reports 2, the result is false.
        var updateModule = _dataService.ModulesRepository.UpdateMany(modules) == modules.Count;
        var updateModuleSettings = _dataService.PluginModuleSettingsRepository.UpdateMany(newModuleSettings) == newModuleSettings.Count;

        return updateModule && updateModuleSettings;
    }

    /// <summary>
    /// For each new settings record, and for each of the Recording and Live tags, adds a profile
    /// when none carries that tag. The profile is the stored profile with that tag for the same
    /// module, or a default profile converted from a new VideoProfileDto. For example, if a request
    /// holds only a Live profile, the stored Recording profile is appended. SingleOrDefault throws
    /// if the stored settings hold two records for one module or two profiles with one tag.
    /// </summary>
    private static void EnsureVideoProfilesComplete(IEnumerable<DbModuleSettings> moduleSettings, List<DbModuleSettings> newModuleSettings)
    {
        newModuleSettings.ForEach(nms =>
        {
            List<DbStreamTag> streamTags = [DbStreamTag.Recording, DbStreamTag.Live];
            streamTags.ForEach(streamTag =>
            {
                var videoProfiles = nms.StreamingSettings.VideoProfiles;
                if (!videoProfiles.Any(p => p.Tag == streamTag))
                {
                    var oldModuleSettings = moduleSettings.SingleOrDefault(m => m.ModuleId == nms.ModuleId);
                    var oldProfile = oldModuleSettings?.StreamingSettings?.VideoProfiles.SingleOrDefault(p => p.Tag == streamTag);
                    oldProfile ??= new VideoProfileDto().ToDbVideoProfile();
                    videoProfiles.Add(oldProfile);
                }
            });
        });
    }

    public async Task<CreateDefaultSettingsResult> CreateDefaultPluginSettings(Guid pluginLoaderId, Guid pluginId, string pluginType, string pluginName)
    {
        var defaultSettings = await GetDefaultSettings(pluginLoaderId, pluginType, pluginId, pluginName);
        if (!defaultSettings.TryPickT0(out var settings, out var errorCases))
        {
            // Maps each of the three failure cases of GetDefaultSettings to the same case of the
            // result type.
            return errorCases.Match(
                (NotFound notFound) => (CreateDefaultSettingsResult)notFound,
                unk => (CreateDefaultSettingsResult)unk,
                err => (CreateDefaultSettingsResult)err
            );
        }

        // Only the device-level defaults are saved here; the channel defaults are used by
        // CreateDefaultModuleSettings.
        var result = _dataService.SettingsRepository.Create(new DbPluginSettings
        {
            PluginId = pluginId,
            DeviceSettings = settings.DeviceSettings,
        });

        return result is null ? new Error<string>("failed to save to database") : new Success();
    }

    /// <summary>
    /// Defaults are read with an empty plugin name. Only Channel modules are supported, and they
    /// take the first default channel settings, or an empty record when the defaults contain none.
    /// </summary>
    public async Task<CreateDefaultSettingsResult> CreateDefaultModuleSettings(Guid pluginLoaderId, Guid pluginId, Guid moduleId, string pluginType, ModuleTypeDto moduleType)
    {
        var defaultSettings = await GetDefaultSettings(pluginLoaderId, pluginType, pluginId, string.Empty);
        if (!defaultSettings.TryPickT0(out var settings, out var errorCases))
        {
            return errorCases.Match(
                (NotFound notFound) => (CreateDefaultSettingsResult)notFound,
                unk => (CreateDefaultSettingsResult)unk,
                err => (CreateDefaultSettingsResult)err
            );
        }

        var modType = moduleType.ToDbModuleType();
        if (modType != DbModuleType.Channel)
        {
            return new Error<string>($"Module type {modType} is not supported.");
        }
        var channelSettings = settings.ChannelSettings?.FirstOrDefault() ?? new DbModuleSettings();
        // The module id is set before the create, so the stored record belongs to this module and
        // not to whatever the defaults carried.
        channelSettings.ModuleId = moduleId;
        channelSettings = _dataService.PluginModuleSettingsRepository.Create(channelSettings);

        return channelSettings is null ? new Error<string>("failed to save to database") : new Success();
    }

    /// <summary>
    /// Returns NotFound when the loader is not connected, and Unknown when the loader does not list
    /// the plugin type. It returns an Error when the SDK parse yields nothing; the raw JSON is
    /// parsed before that check so the message can include it.
    /// </summary>
    private async Task<OneOf<PluginDefaultSettings, NotFound, Unknown, Error<string>>> GetDefaultSettings(Guid pluginLoaderId, string pluginType, Guid pluginId, string pluginName)
    {
        var pluginLoaderInfo = await _loaderService.GetConnectedPluginLoaderInfo(pluginLoaderId);
        if (pluginLoaderInfo is null)
        {
            return new NotFound();
        }

        if (!pluginLoaderInfo.PluginTypes.TryGetValue(pluginType, out var pluginTypeInfo))
        {
            return new Unknown();
        }

        // try parse json according to plugin sdk
        var settings = PluginSettings.Parse(pluginTypeInfo.DefaultSettings);
        var defaultSettings = settings?.ToDbDefaultSettings(pluginId, pluginName);

        // try parse raw json
        var json = JsonSerializer.Deserialize<JsonObject>(pluginTypeInfo.DefaultSettings);

        if (defaultSettings is null)
        {
            return new Error<string>($"Invalid default settings json provided by plugin loader:\n{json}");
        }

        var individualPluginSettings = json?[PluginSettingsSectionField]?[IndividualSettingsSectionField] as JsonObject;
        if (individualPluginSettings is not null)
        {
            // Replaces the device's individual settings with the raw JSON section, stored as a
            // BSON document.
            defaultSettings.DeviceSettings.IndividualSettings = individualPluginSettings.ToBsonDocument();
        }

        var channelSettings = json?[ChannelSettingsSectionField] as JsonObject;
        if (channelSettings is not null)
        {
            // Channel sections are keyed by index strings. With two parsed channels, keys "0" and
            // "1" are read and any other key is ignored. A missing key, or an entry without an
            // IndividualSettings object, leaves that channel as parsed.
            for (var i = 0; i < defaultSettings.ChannelSettings.Count; i++)
            {
                if (channelSettings[$"{i}"] is JsonObject moduleSettings)
                {
                    if (moduleSettings[IndividualSettingsSectionField] is JsonObject individualModuleSettings)
                    {
                        defaultSettings.ChannelSettings[i].IndividualSettings =
                            individualModuleSettings.ToBsonDocument();
                    }
                }
            }
        }

        return defaultSettings;
    }


    /// <summary>
    /// All three reads run before the null check. The method returns null when the plugin has no
    /// settings record, and by default passes masking of sensitive data to the conversion.
    /// </summary>
    public PluginSettingsDto? GetSettings(Guid pluginId, bool maskSensitiveData = true)
    {
        var setting = _dataService.SettingsRepository.FindById(pluginId);

        var modulesSettings = _dataService.PluginModuleSettingsRepository.FindByPluginId(pluginId);
        var modules = _dataService.ModulesRepository.FindByPluginId(pluginId);

        if (setting is null)
        {
            return null;
        }

        return setting.ToApiPluginSettings(modulesSettings, modules, maskSensitiveData);
    }

    /// <summary>
    /// Renaming applies only when the request carries a non-empty name and the plugin exists, and
    /// only then is oldPluginName set. Otherwise the module step receives null as the old name.
    /// </summary>
    public bool ReplaceSettings(Guid id, PluginSettingsDto content)
    {
        var result = true;
        string? oldPluginName = null;

        if (!string.IsNullOrEmpty(content.DeviceSettings.Essentials?.PluginName))
        {
            var repository = _dataService.PluginsRepository;
            var plugin = repository.FindById(id);
            if (plugin is not null)
            {
                oldPluginName = plugin.DisplayName;
                // The name is trimmed before it is compared. If the current name is "Cam" and the
                // request says " Cam ", the names are equal and no unique-name lookup runs, but
                // the plugin is still updated.
                content.DeviceSettings.Essentials.PluginName = content.DeviceSettings.Essentials.PluginName.Trim();
                if (content.DeviceSettings.Essentials.PluginName != plugin.DisplayName)
                {
                    content.DeviceSettings.Essentials.PluginName = plugin.DisplayName =
                        GetUniquePluginDisplayName(content.DeviceSettings.Essentials.PluginName);
                }

                result = repository.Update(plugin);
            }
        }

        var pluginSettings = content.ToDbPluginSettings(id);
        // Only a null password keeps the stored one. The stored password is copied into the
        // converted record, provided such a password exists.
        if (content.DeviceSettings.ConnectionSettings.Password is null)
        {
            var oldPluginSettings = _dataService.SettingsRepository.FindById(id);

            var oldPassword = oldPluginSettings?.DeviceSettings.ConnectionSettings.Password;

            if (oldPassword is not null)
            {
                pluginSettings.DeviceSettings.ConnectionSettings.Password = oldPassword;
            }
        }

        var updatedPluginSettings = _dataService.SettingsRepository.Update(pluginSettings);
        var updatedModuleSettings = UpdateModuleSettings(id, content, oldPluginName);

        // All three steps must succeed, and each later step runs even after an earlier one fails.
        return result && updatedPluginSettings && updatedModuleSettings;
    }

    public string GetUniquePluginDisplayName(string pluginName)
    {
        // Uniqueness is checked against the display names in the plugins repository.
        return RemotePluginGateway.Util.DisplayNameUtil.GetUniquePluginDisplayName(_dataService.PluginsRepository, pluginName);
    }

    public bool DeletePluginSettings(Guid id)
    {
        return _dataService.SettingsRepository.Delete(id);
    }

    public bool DeleteModuleSettings(Guid id)
    {
        return _dataService.PluginModuleSettingsRepository.Delete(id);
    }

    /// <summary>
    /// Deletes each id in turn. For example, with 3 ids: no deletions gives None, 2 deletions gives
    /// Some with those 2 ids, and 3 deletions gives All. An empty collection yields None.
    /// </summary>
    public OneOf<All, Some<Guid>, None> DeleteSettings(IReadOnlyCollection<Guid> ids)
    {
        var deleted = new List<Guid>();
        foreach (var id in ids)
        {
            if (DeletePluginSettings(id))
            {
                deleted.Add(id);
            }
        }

        if (deleted.Count == 0)
        {
            return new None();
        }

        return deleted.Count == ids.Count ? new All() : new Some<Guid>(deleted);
    }

    /// <summary>
    /// Returns NotFound when there is no client for the loader; otherwise it forwards the section
    /// and the SDK JSON form of the settings to the loader.
    /// </summary>
    public async Task<OneOf<CameraFeedbackDto, NotFound, Unknown, Error<(string ErrorCode, string Message)>>> ValidateSettings(
        Guid pluginLoaderId,
        string pluginType,
        SettingsSectionDto section,
        PluginSettingsDto settings)
    {
        if (!_pluginLoaderClientManager.TryGetPluginLoaderClient(pluginLoaderId, out var client))
        {
            return new NotFound();
        }

        var feedback = await client.ValidateSettings(pluginLoaderId, pluginType, section.ToPluginSettingsSection(), settings.ToSdkPluginSettingsJson());
        // Only an Ok status that carries camera feedback is a success.
        if (feedback is { Status: PluginCommandReturnValue.Types.PluginCommandStatus.Ok, ContentCase: PluginCommandReturnValue.ContentOneofCase.ReturnValueCameraFeedback })
        {
            return feedback.ReturnValueCameraFeedback.ToApiCameraFeedback();
        }

        // An Ok status with some other content becomes an Error with the Error status name and the
        // content case. A disconnected loader gives NotFound and a disconnected plugin gives
        // Unknown. Any other status gives an Error with the status name and the info message.
        return feedback.Status switch
        {
            PluginCommandReturnValue.Types.PluginCommandStatus.Ok => new Error<(string ErrorCode, string Message)>(($"{PluginCommandReturnValue.Types.PluginCommandStatus.Error}", $"{feedback.ContentCase}")),

            PluginCommandReturnValue.Types.PluginCommandStatus.PluginLoaderNotConnected => new NotFound(),
            PluginCommandReturnValue.Types.PluginCommandStatus.PluginNotConnected => new Unknown(),
            _ => new Error<(string ErrorCode, string Message)>(($"{feedback.Status}", feedback.InfoMessage)),
        };
    }
}
