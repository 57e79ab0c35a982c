using MeldaTro.Sdk;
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
    }
}
