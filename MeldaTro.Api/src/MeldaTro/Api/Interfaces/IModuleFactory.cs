using System;
using System.Collections.Generic;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// For each PluginProvider there is a module factory implementation
/// registered. A module factory can create module instances.
/// </summary>
public interface IModuleFactory
{
    /// <summary>
    /// Creates an instance of the given implementation type for the module id and its sub-modules.
    /// </summary>
    IBaseModule CreateModule(Type implementation, Guid moduleId, IEnumerable<Guid> subModules);
}
