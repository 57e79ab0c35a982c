using System;

namespace MeldaTro.Sdk;

/// <summary>
/// Marks a method as a module factory for a specific module interface.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class ModuleFactoryAttribute : Attribute
{
    /// <summary>
    /// The module interface type that this factory supports.
    /// </summary>
    public Type ModuleInterface { get; }

    /// <summary>
    /// Create a module factory attribute
    /// </summary>
    /// <param name="moduleInterface">module interface type</param>
    public ModuleFactoryAttribute(Type moduleInterface) => ModuleInterface = moduleInterface;
}
