/*
 * Immutable rectangle given by two corners in a 0..1 space whose y axis grows downward.
 */
namespace MeldaTro.Gateway;

public readonly struct GDrawFloatRect
{
    public readonly float X0;
    public readonly float Y0;
    public readonly float X1;
    public readonly float Y1;
    public GDrawFloatRect(float x0, float y0, float x1, float y1)
    {
        X0 = x0;
        Y0 = y0;
        X1 = x1;
        Y1 = y1;
    }

    /// <summary>
    /// Maps ONVIF -1..1 coordinates to 0..1 and flips y: (-1, 1) becomes (0, 0) and (1, -1) becomes
    /// (1, 1).
    /// </summary>
    public static GDrawFloatRect FromOnvifRect(float x0, float y0, float x1, float y1)
    {
        return new GDrawFloatRect((x0 + 1.0f) * 0.5f, (1.0f - (y0 + 1.0f) * 0.5f),
            (x1 + 1.0f) * 0.5f, (1.0f - (y1 + 1.0f) * 0.5f));
    }
}
