/*
 * Turns a list of metadata object nodes into one GDraw string. Each group node whose imagePos
 * group holds a bounding group contributes one rectangle, converted from ONVIF coordinates and
 * queued on the instance's GDrawGenerator. After the loop, the generator's output is taken and its
 * queue cleared, so each call starts from an empty queue.
 */
using Alvezo.Metadata;
using Alvezo.Metadata.Visitors;

namespace MeldaTro.Gateway;

internal class GDrawFromMetaData : DataVisitor
{
    public string GenerateGDrawString(IReadOnlyList<DataNode> objects)
    {
        var gdrawString = string.Empty;
        // Declared outside the loop, so a bounding group missing a coordinate reuses the previous
        // object's value, or 0 for the first object.
        var x0 = 0.0f;
        var y0 = 0.0f;
        var x1 = 0.0f;
        var y1 = 0.0f;

        foreach (var dataNode in objects)
        {
            if (dataNode is not DataNode.Group objectGroup)
            { continue; }

            if (!objectGroup.Properties.TryGetValue("imagePos", out var imagePosProperty))
            { continue; }

            if (imagePosProperty is not DataNode.Group imagePosGroup)
            { continue; }

            if (!imagePosGroup.Properties.TryGetValue("bounding", out var boundingProperty))
            { continue; }

            if (boundingProperty is not DataNode.Group boundingGroup)
            { continue; }

            if (boundingGroup.TryGet("x0", out DataNode.Float x0Value))
            {
                x0 = x0Value.Value;
            }

            if (boundingGroup.TryGet("y0", out DataNode.Float y0Value))
            {
                y0 = y0Value.Value;
            }

            if (boundingGroup.TryGet("x1", out DataNode.Float x1Value))
            {
                x1 = x1Value.Value;
            }

            if (boundingGroup.TryGet("y1", out DataNode.Float y1Value))
            {
                y1 = y1Value.Value;
            }

            var gDrawFloatRect = GDrawFloatRect.FromOnvifRect(x0, y0, x1, y1);
            _generator.AddRect(gDrawFloatRect);
        }

        gdrawString = _generator.Create();
        _generator.Reset();

        return gdrawString;
    }

    private readonly GDrawGenerator _generator = new GDrawGenerator();
}
