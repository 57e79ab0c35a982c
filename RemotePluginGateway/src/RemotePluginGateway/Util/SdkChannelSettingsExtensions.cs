using System.Text.Json.Nodes;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Utils;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Util
{
    public static class SdkChannelSettingsExtensions
    {
        public static DbModuleSettings ToDbModuleSettings(this BaseChannelSettings channel, Guid pluginId) => new()
        {
            ModuleId = channel.ImageModuleId,
            PluginId = pluginId,
            ModuleType = DbModuleType.Image,
            HeadId = channel.HeadId,
            MDAppenderMaxDelay = channel.MDAppenderMaxDelay,
            MDAppenderTTL = channel.MDAppenderTTL,
            StreamingSettings = new DbStreamingSettings
            {
                VideoProfiles =
                [
                    channel.StorageStreamSettings.ToDbVideoProfile(DbStreamTag.Recording),
                    channel.LiveStreamSettings.ToDbVideoProfile(DbStreamTag.Live)
                ],
                StreamingBehaviour = (DbStreamingBehaviour)(int)channel.StreamingBehaviour,
                MergeBehaviour = (DbMergeBehaviour)(int)channel.MergeBehaviour,
                DssSettings = new DbDSSSettings
                {
                    RequestedStreams = channel.DSSSettings.RequestedStreams.Values.Select(s => new DbDSSStreamArgs
                    {
                        Resolution = new DbImageResolution { Width = (int)s.Resolution.Width, Height = (int)s.Resolution.Height }
                    }).ToList()
                }
            }
        };

        static DbVideoProfile ToDbVideoProfile(this StreamSettings stream, DbStreamTag tag) => new()
        {
            Tag = tag,
            Encoding = (DbVideoEncoding)(int)stream.VideoCodec,
            GopSize = stream.GopSize,
            ConstantBitrate = stream.ConstantBitRate,
            Bitrate = stream.BitRate,
            ProtocolFormat = (DbProtocolFormat)(int)stream.ProtocolFormat
        };

        public static BaseChannelSettings ToPluginChannelSettings(this DbModuleSettings settings, out JsonObject? individualSettingsJson)
        {
            individualSettingsJson = settings.IndividualSettings?.ToJsonObject();
            var channel = new BaseChannelSettings
            {
                ImageModuleId = settings.ModuleId,
                HeadId = settings.HeadId,
                MDAppenderMaxDelay = settings.MDAppenderMaxDelay,
                MDAppenderTTL = settings.MDAppenderTTL,
                StreamingBehaviour = (MeldaTro.Api.Enums.PluginStreamingBehaviour)(int)(settings.StreamingSettings?.StreamingBehaviour ?? default),
                MergeBehaviour = (MeldaTro.Api.Enums.PluginMergeBehaviour)(int)(settings.StreamingSettings?.MergeBehaviour ?? default)
            };
            foreach (var profile in settings.StreamingSettings?.VideoProfiles ?? [])
            {
                var stream = profile.Tag == DbStreamTag.Live ? channel.LiveStreamSettings : channel.StorageStreamSettings;
                stream.VideoCodec = (MeldaTro.Api.Enums.PluginVideoCodec)(int)profile.Encoding;
                stream.GopSize = profile.GopSize;
                stream.ConstantBitRate = profile.ConstantBitrate;
                stream.BitRate = profile.Bitrate;
                stream.ProtocolFormat = (MeldaTro.Api.Enums.PluginProtocolFormat)(int)profile.ProtocolFormat;
            }
            return channel;
        }

        public static BaseDeviceSettings ToPluginDeviceSettings(this DbDeviceSettings? settings, out string individualSettingsTypeName, out JsonObject? individualSettingsJson)
        {
            individualSettingsTypeName = string.Empty;
            individualSettingsJson = settings?.IndividualSettings?.ToJsonObject();
            var connection = settings?.ConnectionSettings;
            var https = connection?.Scheme == DbConnectionScheme.Https;
            var device = new BaseDeviceSettings { ServerInfo = settings?.Essentials?.Server ?? string.Empty };
            device.ConnectionSettings.Host = connection?.Host ?? string.Empty;
            device.ConnectionSettings.UseHTTPS = https;
            if (https) device.ConnectionSettings.HTTPSPort = (uint)(connection?.Port ?? 443);
            else device.ConnectionSettings.Port = (uint)(connection?.Port ?? 80);
            device.ConnectionSettings.RTSPPort = (uint)(connection?.RtspPort ?? 554);
            device.ConnectionSettings.User = connection?.User ?? string.Empty;
            device.ConnectionSettings.PassEnc = connection?.Password ?? string.Empty;
            return device;
        }

        public static DbDeviceSettings ToDbDeviceSettings(this BaseDeviceSettings settings, string? pluginName) => new()
        {
            Essentials = new DbEssentials { PluginName = pluginName ?? string.Empty, Server = settings.ServerInfo },
            ConnectionSettings = new DbConnectionSettings
            {
                Scheme = settings.ConnectionSettings.UseHTTPS ? DbConnectionScheme.Https : DbConnectionScheme.Http,
                Host = settings.ConnectionSettings.Host,
                Port = (int)(settings.ConnectionSettings.UseHTTPS ? settings.ConnectionSettings.HTTPSPort : settings.ConnectionSettings.Port),
                RtspPort = (int)settings.ConnectionSettings.RTSPPort,
                User = settings.ConnectionSettings.User,
                Password = settings.ConnectionSettings.PassEnc
            }
        };

        public static MeldaTro.Gateway.Protobuf.PluginModuleType ToProtoModuleType(this DbModuleType type) => type switch
        {
            DbModuleType.Io => MeldaTro.Gateway.Protobuf.PluginModuleType.Io,
            DbModuleType.Ptz => MeldaTro.Gateway.Protobuf.PluginModuleType.Ptz,
            _ => MeldaTro.Gateway.Protobuf.PluginModuleType.Image
        };

        public static DbModuleType ToDbModuleType(this MeldaTro.Gateway.Protobuf.PluginModuleType type) => type switch
        {
            MeldaTro.Gateway.Protobuf.PluginModuleType.Io => DbModuleType.Io,
            MeldaTro.Gateway.Protobuf.PluginModuleType.Ptz => DbModuleType.Ptz,
            _ => DbModuleType.Image
        };
    }
}
