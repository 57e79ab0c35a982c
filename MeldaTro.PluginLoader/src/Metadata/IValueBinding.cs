namespace MeldaTro.PluginLoader.Metadata;

/// <summary>
/// Applies a raw string value read from the XML to the conversion context.
/// </summary>
public interface IValueBinding
{
    /// <summary>
    /// Receives the already-trimmed raw string from element or attribute reading.
    /// </summary>
    void Apply(ref ConvertContext context, string rawValue);
}
