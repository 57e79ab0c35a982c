namespace MeldaTro.PluginLoader.Metadata;

/// <summary>
/// Converts a raw string value into the value written to the data model.
/// </summary>
public interface IValueConverter
{
    /// <summary>
    /// May return null; callers pass the result to targets unchanged.
    /// </summary>
    object? Convert(ref ConvertContext ctx, string rawValue);
}
