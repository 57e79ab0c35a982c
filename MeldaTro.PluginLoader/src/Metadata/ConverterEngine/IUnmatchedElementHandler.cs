namespace MeldaTro.PluginLoader.Metadata.ConverterEngine;

/// <summary>
/// Implemented by nodes that handle XML elements no other node has claimed.
/// </summary>
public interface IUnmatchedElementHandler
{
    /// <summary>
    /// Called for an element that no other node matched.
    /// </summary>
    void HandleUnmatchedElement(ref ConvertContext ctx);
}
