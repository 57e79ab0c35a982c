using System;
using System.Collections.Generic;
using PluginLoader;
using PluginLoader.Modules;
using MeldaTro.Api.Structures;

namespace MeldaTro.Api.Interfaces;

// Interface for all modules. It's basically the IPluginModule but without hostcalls.
// Base interface for all specialized module interfaces (IOModule, ImageModule etc.)
public interface IBaseModule : IDisposable
{
    /// <summary>
    /// Returns the ModuleId of the module which modularity for this plugin (resse serial for device, server guid for interface and meldatro)
    /// </summary>
    Guid ModuleId { get; }

    /// <summary>
    /// Hands the module its plugin settings object.
    /// </summary>
    void SetPluginSettings(IBasePluginSettings settings);
    /// <summary>
    /// Reports the sub-modules of this module in a command return value.
    /// </summary>
    PluginCommandReturnValue ListSubModules(ListSubmodulesParams listSubmodulesParams);

    /// <summary>
    /// Tells callers which module interface this instance implements.
    /// </summary>
    Type GetModuleInterfaceType();
    PluginLoader.Plugins.ModuleDescriptor GetModuleDescriptor();

    /// <summary>
    /// Default is a no-op, so only modules that combine sub-modules need to override it.
    /// </summary>
    void LinkSubModules(IList<IBaseModule> modules)
    {
    }
}
