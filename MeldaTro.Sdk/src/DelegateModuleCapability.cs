using System;
using System.Collections.Generic;
using System.Linq;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk;

/// <summary>
/// Module capability that creates module instances through a factory delegate.
/// </summary>
public class DelegateModuleCapability : IModuleCapability
{
    private readonly PluginBase _plugin;
    private readonly ModuleFactoryDelegate _fac;

    /// <summary>
    /// The module interface type created by this capability.
    /// </summary>
    public Type ModuleInterface { get; }

    /// <summary>
    /// Create a delegate based module capability
    /// </summary>
    /// <param name="moduleInterface">module interface type</param>
    /// <param name="plugin">plugin owning the modules</param>
    /// <param name="fac">factory delegate</param>
    public DelegateModuleCapability(Type moduleInterface, PluginBase plugin, ModuleFactoryDelegate fac)
    {
        ModuleInterface = moduleInterface;
        _plugin = plugin;
        _fac = fac;
    }

    /// <summary>
    /// Create a module instance with the resolved submodules of the plugin.
    /// </summary>
    /// <param name="moduleId">module instance id</param>
    /// <param name="subModules">submodule ids</param>
    /// <returns>New instance of <see cref="IBaseModule"/></returns>
    public IBaseModule CreateInstance(Guid moduleId, IEnumerable<Guid> subModules)
    {
        // Submodule ids that the plugin does not currently hold are dropped silently. The factory
        // can therefore get fewer submodules than were requested, and an empty list if none
        // resolve.
        return _fac(new ModuleCreateContext(moduleId,
            subModules.Select(_plugin.GetModule).Where(e => e != null).ToList()!));
    }

    /// <summary>
    /// Initialize the capability.
    /// </summary>
    public void Initialize()
    {
    }
}
