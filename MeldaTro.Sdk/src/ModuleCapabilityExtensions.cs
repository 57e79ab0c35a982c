using System;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk;

/// <summary>
/// Extension methods for <see cref="IModuleCapability"/>.
/// </summary>
public static class ModuleCapabilityExtensions
{
    /// <summary>
    /// Create a module instance
    /// </summary>
    /// <param name="cap"><see cref="IModuleCapability"/></param>
    /// <param name="moduleId"><see cref="Guid"/> for instance id</param>
    /// <returns>New instance of <see cref="IBaseModule"/></returns>
    public static IBaseModule CreateInstance(this IModuleCapability cap, Guid moduleId)
    {
        // Passes no submodule ids, so the factory receives an empty submodule list. The caller
        // chooses the instance id.
        return cap.CreateInstance(moduleId, Array.Empty<Guid>());
    }

    /// <summary>
    /// Create a module instance
    /// </summary>
    /// <param name="cap"><see cref="IModuleCapability"/></param>
    /// <returns>New instance of <see cref="IBaseModule"/></returns>
    public static IBaseModule CreateInstance(this IModuleCapability cap)
    {
        // Generates a fresh random id on every call, so two calls never share an instance id.
        return cap.CreateInstance(Guid.NewGuid(), Array.Empty<Guid>());
    }
}
