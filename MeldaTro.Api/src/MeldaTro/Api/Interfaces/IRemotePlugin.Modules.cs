/*
 * Declares the plugin side of a partial interface: its services, instance id, settings and info,
 * plus handlers for module creation, removal and listing, settings updates, info queries and
 * metadata frames, most answering with a PluginCommandReturnValue.
 */
using Microsoft.Extensions.DependencyInjection;
using Models.PluginLoader;
using PluginLoader;
using PluginLoader.Plugins;

namespace MeldaTro.Api.Interfaces;

public partial interface IRemotePlugin
{
    IServiceProvider Services { get; }
    Guid InstanceId { get; }
    IBasePluginSettings Settings { get; }
    RemotePluginInfo PluginInfo { get; }

    /// <summary>
    /// Overload resolution picks this or the next version from the static parameter type.
    /// </summary>
    PluginCommandReturnValue HandleGenericCommand(ModuleCommandParams moduleCommandParams);

    PluginCommandReturnValue HandleGenericCommand(PluginCommandParams pluginCommandParams);

    PluginCommandReturnValue CreatePluginModule(CreateModuleParams createModuleParams);

    PluginCommandReturnValue RemovePluginModule(RemoveModuleParams removeModuleParams);
    PluginCommandReturnValue GetPluginModules(GetPluginModulesParams parameters);

    Task<PluginCommandReturnValue> UpdatePluginSettings(UpdatePluginSettingsParams parameters);

    Task SendMetadataFrameAsync(bool isEvent, Guid originModule, ReadOnlySpan<byte> data);

    PluginCommandReturnValue GetInfo(GetPluginInfoParams parameters);
    PluginInstanceDescriptor GetInstanceDescriptor();

    IEnumerable<IModuleCapability> GetModuleCapabilities();

    IEnumerable<IBaseModule> GetModules();

    void NotifyModules();

    /// <summary>
    /// The nullable result means callers must handle an id with no module.
    /// </summary>
    IBaseModule? GetModule(Guid moduleId);
}
