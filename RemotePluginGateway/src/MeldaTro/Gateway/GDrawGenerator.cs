/*
 * Collects rectangles in a queue and writes them as compact JSON text: a fixed header with size,
 * pen and brush, then one key re0, re1, ... per rectangle. Each key holds x, y, width and height
 * with six decimals in the invariant culture.
 */
using System.Text;

namespace MeldaTro.Gateway;

internal class GDrawGenerator
{
    public GDrawGenerator()
    {
    }

    public void AddRect(GDrawFloatRect rectangle)
    {
        _rectQueue.Enqueue(rectangle);
    }

    public string Create()
    {
        return GenerateGDrawString();
    }

    public void Reset()
    {
        _rectQueue.Clear();
    }

    private static readonly CompositeFormat RectFormat = CompositeFormat.Parse("\"re{0}\":[[{1:F6},{2:F6},{3:F6},{4:F6}]],");

    private readonly Queue<GDrawFloatRect> _rectQueue = [];

    private string GenerateGDrawString()
    {
        int rectCount = 0;
        var sb = new StringBuilder(1024);

        sb.Append("{\"v\":\"0.1\",\"gbd\":{\"size\":[1,1],\"pe0\":[\"0000FF\",2,0],\"br0\":[\"111F\",0],");

        foreach (var rect in _rectQueue)
        {
            sb.AppendFormat(System.Globalization.NumberFormatInfo.InvariantInfo, RectFormat,
                rectCount++, rect.X0, rect.Y0, (rect.X1 - rect.X0), (rect.Y1 - rect.Y0));
        }
        // Drops the last comma, which belongs to the last rectangle or, when none were added, to
        // the header.
        sb.Length -= 1;
        sb.Append('}').Append('}');

        return sb.ToString();
    }
}
