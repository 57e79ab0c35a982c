namespace MeldaTro.PluginLoader.Metadata.ContextVariables;

/// <summary>
/// Composite variable that combines <see cref="Dialect"/> and <see cref="Topic"/>
/// into a single value (<c>[dialect]topic</c>).
/// </summary>
public class OnvifTopicVariable
{
    /// <summary>The combined topic key, formatted as <c>[dialect]topic</c>.</summary>
    public string Key => "[" + Dialect + "]" + Topic;

    /// <summary>
    /// Returns the combined key, for example Dialect "d" and Topic "t" give "[d]t".
    /// </summary>
    public override string ToString() => Key;

    public string Dialect { get; set; } = string.Empty;

    public string Topic { get; set; } = string.Empty;
}
