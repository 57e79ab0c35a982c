/*
 * Contract for the gateway to remote plugin loaders. It lists connected clients and live plugin
 * instances by Guid, can be started and stopped, and relays plugin commands back as return values.
 * It also enumerates a client's plugin types and instances, creates and removes instances, and
 * lists their modules. Clients are addressed by client id; instances and modules are addressed by
 * plugin id.
 */
using Models.PluginLoader;

namespace RemotePluginGateway.API;

public interface IPluginGateway
{
    IReadOnlyList<Guid> ConnectedClients { get; }

    IReadOnlyList<Guid> PluginInstances { get; }

    void Start();

    void Stop();
    
    Task<PluginLoader.PluginCommandReturnValue> SendCommandAsync(PluginLoader.PluginCommandWrapper command);

    /// <summary>
    /// Same command shape as SendCommandAsync, but the caller also passes a predicate over the
    /// returned value.
    /// </summary>
    Task<PluginLoader.PluginCommandReturnValue> SendCommandRequireSequenceAsync(PluginLoader.PluginCommandWrapper command,
        Func<PluginLoader.PluginCommandReturnValue, bool> validateResult);

    Task<IEnumerable<RemotePluginInfo>> EnumeratePluginTypes(Guid clientId);

    Task<IDictionary<Guid, string>> EnumeratePluginInstances(Guid clientId);

    Task<bool> CreatePluginInstance(Guid clientId, string pluginName, Guid pluginId, string config = "");

    Task<bool> RemovePluginInstance(Guid pluginId, CancellationToken token);

    Task<Dictionary<Guid, string>> GetModules(Guid pluginId);

    /// <summary>
    /// This overload filters by a module type string and returns ids only, whereas the other
    /// overload returns id-to-string pairs.
    /// </summary>
    Task<IEnumerable<Guid>> GetModules(Guid pluginId, string moduleType);
}
