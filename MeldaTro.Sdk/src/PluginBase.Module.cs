using MeldaTro.Api.Interfaces;
using PluginLoader;
using PluginLoader.MeldaTro;
using MeldaTro.Sdk.Utils;

namespace MeldaTro.Sdk;

/// <summary>
/// The module side of <see cref="IRemotePlugin"/> (IRemotePlugin.cs): the plugin is its own module, keyed by its
/// instance id, whose submodules are the plugin's modules.
/// </summary>
public abstract partial class PluginBase
{
    Guid IBaseModule.ModuleId => InstanceId;

    void IBaseModule.SetPluginSettings(IBasePluginSettings settings) =>
        ((IRemotePluginPreInit)this).PluginSettings = settings;

    PluginCommandReturnValue IBaseModule.ListSubModules(PluginLoader.Modules.ListSubmodulesParams listSubmodulesParams) =>
        GetPluginModules(new GetPluginModulesParams { ModuleType = listSubmodulesParams.SubmoduleType });

    Type IBaseModule.GetModuleInterfaceType() => typeof(IRemotePlugin);

    PluginLoader.Plugins.ModuleDescriptor IBaseModule.GetModuleDescriptor() => new()
    {
        ModuleType = nameof(IRemotePlugin),
        Submodules = GetModules().ToDictionary(m => m.ModuleId, m => m.GetModuleInterfaceType().Name).Wrap(),
        ModuleId = InstanceId
    };

    Task<PluginCommandReturnValue> IRemotePlugin.SendCommandAsync(PluginCommandWrapper command, PluginModuleModuleAuthor source) =>
        SendCommandAsync(command);

    void IRemotePlugin.PushCommand(PluginCommandWrapper command, PluginModuleModuleAuthor source) =>
        _ = PushCommandAsync(command);
}
