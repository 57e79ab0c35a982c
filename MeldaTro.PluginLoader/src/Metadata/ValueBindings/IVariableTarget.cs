using MeldaTro.PluginLoader.Metadata.ConverterEngine;

namespace MeldaTro.PluginLoader.Metadata.ValueBindings;

/// <summary>
/// A named value slot in the variables of a <see cref="ConvertContext"/>.
/// </summary>
public interface IVariableTarget
{
    /// <summary>
    /// Stores the value in the context's variables.
    /// </summary>
    void Set(ref ConvertContext ctx, object? rawValue);

    /// <summary>
    /// Returns the current value of the variable.
    /// Returns <c>null</c> if the variable has not been set.
    /// </summary>
    object? Get(ref ConvertContext ctx);
}
