namespace MeldaTro.PluginLoader.Metadata.ValueBindings;

/// <summary>
/// A destination that receives a converted value.
/// </summary>
public interface ITarget
{
    /// <summary>
    /// Accepts null values from converters.
    /// </summary>
    void Set(ref ConvertContext context, object? value);
}
