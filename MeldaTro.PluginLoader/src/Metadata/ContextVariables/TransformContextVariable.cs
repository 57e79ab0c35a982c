/*
 * Holds X and Y translation and scale values; new instances start at zero translation and unit
 * scale.
 */
namespace MeldaTro.PluginLoader.Metadata.ContextVariables;

public class TransformContextVariable
{
    public double TranslateX { get; set; }

    public double TranslateY { get; set; }

    public double ScaleX { get; set; } = 1D;

    public double ScaleY { get; set; } = 1D;
}
