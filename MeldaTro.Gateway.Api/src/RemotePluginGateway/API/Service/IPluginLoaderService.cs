/*
 * Streams the connected plugin loaders asynchronously and fetches a single loader's info by Guid.
 */
using Models.PluginLoader;

namespace RemotePluginGateway.API.Service;

public interface IPluginLoaderService
{
    IAsyncEnumerable<PluginLoaderInfo> ConnectedPluginLoaders { get; }

    ValueTask<PluginLoaderInfo> GetConnectedPluginLoaderInfo(Guid id);
}
