/*
 * Turns one plugin-loader message into MetaDataInfo asynchronously for the caller.
 */
using MeldaTro.Gateway.Protobuf;

namespace MeldaTro.Gateway.Api.Service;

public interface IPluginMessageHandler
{
    Task<MetaDataInfo> HandlePluginMessageAsync(PluginLoader.PluginMessage pluginMessage);
}
