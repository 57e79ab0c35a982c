/*
 * Holds a 2D offset and per-axis scale, defaulting to zero offset and unit scale.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ContextVariables;

public class TransformContextVariable
{
    public double TranslateX { get; set; }
    public double TranslateY { get; set; }
    public double ScaleX { get; set; } = 1;
    public double ScaleY { get; set; } = 1;
}
