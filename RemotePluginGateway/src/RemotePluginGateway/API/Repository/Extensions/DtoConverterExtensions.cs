using System.Text.Json;
using System.Text.Json.Nodes;
using Alvezo.Apis.RemotePluginManagement;
using LiteDB;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Utils;
using RemotePluginGateway.API.Service.Database.Models;
using RemotePluginGateway.API.Util;

namespace RemotePluginGateway;

/// <summary>
/// Converts between the REST API's DTOs, the database models and the plugin SDK's settings.
/// The API and database enums list their members in the same order.
/// </summary>
public static class DtoConverterExtensions
{
    public static PluginDto ToApiPlugin(this DbPlugin plugin, string? pluginVersion, string? loaderVersion, string? loaderName) => new()
    {
        Id = plugin.Id,
        Name = plugin.DisplayName ?? ModelConverterExtensions.MissingName,
        Type = plugin.TypeName,
        Version = pluginVersion,
        LoaderId = plugin.LoaderId,
        LoaderName = loaderName,
        LoaderVersion = loaderVersion
    };

    public static PluginModuleDto ToApiModule(this DbModule module) => new()
    {
        Id = module.Id,
        PluginId = module.PluginId,
        LocalId = module.LocalId,
        Type = module.Type.ToApiModuleType(),
        Name = module.DisplayName ?? ModelConverterExtensions.MissingName
    };

    public static ModuleTypeDto ToApiModuleType(this DbModuleType type) => (ModuleTypeDto)(int)type;

    public static DbModuleType ToDbModuleType(this ModuleTypeDto type) => (DbModuleType)(int)type;

    public static PluginLoader.Enums.SettingsSection ToPluginSettingsSection(this SettingsSectionDto section) => (PluginLoader.Enums.SettingsSection)(int)section;

    public static DbPluginSettings ToDbPluginSettings(this PluginSettingsDto settings, Guid pluginId) => new()
    {
        PluginId = pluginId,
        DeviceSettings = new DbDeviceSettings
        {
            Essentials = settings.DeviceSettings.Essentials is { } e ? new DbEssentials { PluginName = e.PluginName, Server = e.Server ?? string.Empty } : null,
            ConnectionSettings = new DbConnectionSettings
            {
                Scheme = (DbConnectionScheme)(int)settings.DeviceSettings.ConnectionSettings.Scheme,
                Host = settings.DeviceSettings.ConnectionSettings.Host,
                Port = settings.DeviceSettings.ConnectionSettings.Port,
                RtspPort = settings.DeviceSettings.ConnectionSettings.RtspPort,
                User = settings.DeviceSettings.ConnectionSettings.User,
                Password = settings.DeviceSettings.ConnectionSettings.Password ?? string.Empty
            },
            IndividualSettings = settings.DeviceSettings.IndividualSettings?.ToBsonDocument()
        }
    };

    public static PluginSettingsDto ToApiPluginSettings(this DbPluginSettings settings, IEnumerable<DbModuleSettings> modulesSettings, IEnumerable<DbModule> modules, bool maskSensitiveData)
    {
        var connection = settings.DeviceSettings?.ConnectionSettings;
        var moduleList = modules.ToList();
        return new PluginSettingsDto
        {
            DeviceSettings = new DeviceSettingsDto
            {
                Essentials = settings.DeviceSettings?.Essentials is { } e ? new EssentialsDto { PluginName = e.PluginName, Server = e.Server } : null,
                ConnectionSettings = new ConnectionSettingsDto
                {
                    Scheme = (ConnectionSchemeDto)(int)(connection?.Scheme ?? DbConnectionScheme.Http),
                    Host = connection?.Host,
                    Port = connection?.Port ?? 0,
                    RtspPort = connection?.RtspPort ?? 0,
                    User = connection?.User,
                    Password = maskSensitiveData ? null : connection?.Password
                },
                IndividualSettings = settings.DeviceSettings?.IndividualSettings?.ToJsonObject()
            },
            ChannelSettings = modulesSettings.Select(ms =>
            {
                var module = moduleList.Find(m => m.Id == ms.ModuleId);
                return new ChannelSettingsDto
                {
                    ImageModuleId = ms.ModuleId,
                    Name = module?.DisplayName ?? string.Empty,
                    HeadId = ms.HeadId,
                    PtzControl = module?.UsePTZ ?? false,
                    SendMetaData = module?.SendMetaData ?? false,
                    MdAppenderMaxDelay = ms.MDAppenderMaxDelay,
                    MdAppenderTTL = ms.MDAppenderTTL,
                    StreamingBehaviour = (StreamingBehaviourDto)(int)(ms.StreamingSettings?.StreamingBehaviour ?? default),
                    MergeBehaviour = (MergeBehaviourDto)(int)(ms.StreamingSettings?.MergeBehaviour ?? default),
                    VideoProfiles = ms.StreamingSettings?.VideoProfiles.Select(v => new VideoProfileDto
                    {
                        Tag = (StreamTagDto)(int)v.Tag,
                        Encoding = (VideoEncodingDto)(int)v.Encoding,
                        GopSize = v.GopSize,
                        ConstantBitrate = v.ConstantBitrate,
                        Bitrate = v.Bitrate,
                        ProtocolFormat = (ProtocolFormatDto)(int)v.ProtocolFormat
                    }).ToList() ?? [],
                    IndividualSettings = ms.IndividualSettings?.ToJsonObject()
                };
            }).ToList()
        };
    }

    public static DbVideoProfile ToDbVideoProfile(this VideoProfileDto profile) => new()
    {
        Tag = (DbStreamTag)(int)profile.Tag,
        Encoding = (DbVideoEncoding)(int)profile.Encoding,
        GopSize = profile.GopSize,
        ConstantBitrate = profile.ConstantBitrate,
        Bitrate = profile.Bitrate,
        ProtocolFormat = (DbProtocolFormat)(int)profile.ProtocolFormat
    };

    /// <summary>
    /// Values the DTO leaves out are kept from the module's earlier settings.
    /// </summary>
    public static DbModuleSettings ToDbModuleSettings(this ChannelSettingsDto channel, Guid pluginId, DbModuleSettings? old) => new()
    {
        ModuleId = channel.ImageModuleId,
        PluginId = pluginId,
        ModuleType = old?.ModuleType ?? DbModuleType.Image,
        HeadId = channel.HeadId,
        MDAppenderMaxDelay = channel.MdAppenderMaxDelay ?? old?.MDAppenderMaxDelay ?? DbModuleSettings.DefaultMDAppenderMaxDelay,
        MDAppenderTTL = channel.MdAppenderTTL ?? old?.MDAppenderTTL ?? DbModuleSettings.DefaultMDAppenderTTL,
        StreamingSettings = new DbStreamingSettings
        {
            VideoProfiles = channel.VideoProfiles.Select(v => v.ToDbVideoProfile()).ToList(),
            StreamingBehaviour = (DbStreamingBehaviour)(int)channel.StreamingBehaviour,
            MergeBehaviour = (DbMergeBehaviour)(int)channel.MergeBehaviour,
            DssSettings = old?.StreamingSettings?.DssSettings ?? new()
        },
        IndividualSettings = channel.IndividualSettings?.ToBsonDocument() ?? old?.IndividualSettings
    };

    /// <summary>
    /// The SDK's default settings of a plugin type as database settings of a new plugin.
    /// </summary>
    public static PluginDefaultSettings ToDbDefaultSettings(this PluginSettings settings, Guid pluginId, string pluginName) => new()
    {
        DeviceSettings = new DbDeviceSettings
        {
            Essentials = new DbEssentials { PluginName = pluginName, Server = settings.DeviceSettings.ServerInfo },
            ConnectionSettings = new DbConnectionSettings
            {
                Scheme = settings.DeviceSettings.ConnectionSettings.UseHTTPS ? DbConnectionScheme.Https : DbConnectionScheme.Http,
                Host = settings.DeviceSettings.ConnectionSettings.Host,
                Port = (int)(settings.DeviceSettings.ConnectionSettings.UseHTTPS ? settings.DeviceSettings.ConnectionSettings.HTTPSPort : settings.DeviceSettings.ConnectionSettings.Port),
                RtspPort = (int)settings.DeviceSettings.ConnectionSettings.RTSPPort,
                User = settings.DeviceSettings.ConnectionSettings.User,
                Password = settings.DeviceSettings.ConnectionSettings.PassEnc
            }
        },
        ChannelSettings = settings.ChannelSettings.Values.Select(c => RemotePluginGateway.Util.SdkChannelSettingsExtensions.ToDbModuleSettings(c, pluginId)).ToList()
    };

    /// <summary>
    /// The settings in the JSON layout the SDK's PluginSettings reads (device settings and channel settings by head id).
    /// </summary>
    public static string ToSdkPluginSettingsJson(this PluginSettingsDto settings)
    {
        var connection = settings.DeviceSettings.ConnectionSettings;
        var https = connection.Scheme == ConnectionSchemeDto.HTTPS;
        var json = new JsonObject
        {
            ["DeviceSettings"] = new JsonObject
            {
                ["ServerInfo"] = settings.DeviceSettings.Essentials?.Server ?? string.Empty,
                ["ConnectionSettings"] = new JsonObject
                {
                    ["Host"] = connection.Host ?? string.Empty,
                    ["Port"] = https ? 80 : connection.Port,
                    ["UseHTTPS"] = https,
                    ["HTTPSPort"] = https ? connection.Port : 443,
                    ["RTSPPort"] = connection.RtspPort,
                    ["User"] = connection.User ?? string.Empty,
                    ["PassEnc"] = connection.Password ?? string.Empty
                },
                ["IndividualSettings"] = settings.DeviceSettings.IndividualSettings?.DeepClone()
            },
            ["ChannelSettings"] = new JsonObject(settings.ChannelSettings.Select(c => new KeyValuePair<string, JsonNode?>(c.HeadId.ToString(), new JsonObject
            {
                ["ImageModuleId"] = c.ImageModuleId.ToString(),
                ["HeadId"] = c.HeadId,
                ["MDAppenderMaxDelay"] = c.MdAppenderMaxDelay,
                ["MDAppenderTTL"] = c.MdAppenderTTL,
                ["StreamingBehaviour"] = (int)c.StreamingBehaviour,
                ["MergeBehaviour"] = (int)c.MergeBehaviour,
                ["IndividualSettings"] = c.IndividualSettings?.DeepClone()
            })))
        };
        return json.ToJsonString();
    }

    public static DbMediaChannel ToNewDbMediaChannel(this MediaChannelInfoDto info, Guid id, bool createdInSelroLix, int globalId)
    {
        var channel = new DbMediaChannel { Id = id, CreatedInSelroLix = createdInSelroLix, GlobalId = globalId };
        channel.ApplyFrom(info);
        return channel;
    }

    public static void ApplyFrom(this DbMediaChannel channel, MediaChannelInfoDto info)
    {
        channel.ModuleId = info.Source;
        channel.DisplayName = info.Name;
        channel.Description = info.Description;
        channel.Fps = (DbFps)(int)info.Fps;
        channel.Location = info.Location is { } l ? new DbGeoLocation { Latitude = l.Lat, Longitude = l.Lng } : null;
        channel.Active = info.Active;
    }

    /// <summary>
    /// Copies the DTO's fields onto the stored channel and hands the channel back; the global number stays the stored one.
    /// </summary>
    public static DbMediaChannel ApplyToExistingDbMediaChannel(this MediaChannelDto dto, DbMediaChannel channel)
    {
        channel.ApplyFrom(dto);
        return channel;
    }

    /// <summary>
    /// The loader's connection feedback; a connection without known heads is reported as such, an ignorable error as success.
    /// </summary>
    public static CameraFeedbackDto ToApiCameraFeedback(this PluginLoader.ReturnValueCameraFeedback feedback)
    {
        var connection = feedback.ConnectionSettings;
        var heads = connection?.CameraHeads ?? 0;
        return new CameraFeedbackDto
        {
            Status = (int)(connection?.Status ?? 0) switch
            {
                0 => CameraConnectionStatusDto.FeedbackNotSupported,
                1 => heads > 0 ? CameraConnectionStatusDto.Success : CameraConnectionStatusDto.SuccessButUnknownHeads,
                2 => CameraConnectionStatusDto.NotReachable,
                3 => CameraConnectionStatusDto.InvalidCredentials,
                4 => CameraConnectionStatusDto.InvalidCertificate,
                6 => CameraConnectionStatusDto.Success,
                _ => CameraConnectionStatusDto.UnknownError
            },
            CameraHeads = heads,
            ErrorMessages = connection?.ErrorMessages is { } errors ? string.Join(Environment.NewLine, errors.Value) : null
        };
    }
}
