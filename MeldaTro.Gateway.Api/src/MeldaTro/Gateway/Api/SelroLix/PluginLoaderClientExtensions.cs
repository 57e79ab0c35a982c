/*
 * Builds the protobuf ClientInfo message for a connected plugin loader client. It copies the
 * client's id, name and peer, maps each entry of the client's plugin types to a PluginInfo, and
 * converts the client version through the private ToProtoVersion helper. The PluginInfos block is
 * a collection initializer, so the whole mapped sequence is appended to the repeated field in one
 * Add call rather than by assigning the property. The channel limits are cast to uint as they are
 * copied.
 */
using Models;
using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway.Protobuf;
using Version = MeldaTro.Gateway.Protobuf.Version;

namespace MeldaTro.Gateway.Api.SelroLix;

public static class PluginLoaderClientExtensions
{
    public static ClientInfo GetClientInfo(this IPluginLoaderClient client)
    {
        var nfo = new ClientInfo
        {
            ClientId = client.Id,
            Name = client.Parameters.Name,
            Peer = client.Parameters.Peer,
            PluginInfos =
            {
                client.Parameters.PluginTypes.Value.Select(sel =>
                    new PluginInfo
                    {
                        DisplayName = sel.DisplayName,
                        DefaultSettings = sel.DefaultSettings,
                        FactoryName = sel.FactoryName,
                        InputChannels = (uint)sel.Channels.InputChannels,
                        MaxImageModules = (uint)sel.Channels.MaxImageModules,
                        MaxInstances = (uint)sel.Channels.MaxInstances,
                        OutputChannels = (uint)sel.Channels.OutputChannels,
                        OptionalParams = sel.OptionalParams
                    })
            },
            ClientVersion = client.Parameters.ClientVersion.ToProtoVersion()
        };

        return nfo;
    }
    
    /// <summary>
    /// Copies a model version into the protobuf Version message field by field; Minor is written to
    /// the proto field named Mionr.
    /// </summary>
    static Version ToProtoVersion(this Models.Version vw)
    {
        return new Version
        {
            Major = vw.Major,
            Mionr = vw.Minor,
            Patch = vw.Patch,
            Display = vw.Display
        };
    }
}
