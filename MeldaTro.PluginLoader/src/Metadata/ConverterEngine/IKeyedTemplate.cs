namespace MeldaTro.PluginLoader.Metadata.ConverterEngine;

/// <summary>
/// A <see cref="Nodes.Template"/> with a selector key, managed by a <see cref="Nodes.LookupNode"/>.
/// </summary>
public interface IKeyedTemplate
{
    object Key { get; }

    /// <summary>
    /// Applies the template to the current context.
    /// </summary>
    void Apply(ref ConvertContext ctx);
}
