/*
 * Writes a converted value into the output Group at a path of names. Every segment but the last
 * steps through nested groups with GetGroup, and the last one names the field or list. Set turns
 * plain CLR values into DataNodes first. AppendValue adds to a list at the path, and
 * MergeAppendValue merges into a group that uniqueKey finds in that list.
 */
using System.Collections.Generic;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;
using static MeldaTro.Metadata.DataNode;

namespace MeldaTro.Lib.Onvif.Metadata.ValueBindings;

public class OutputTarget : ITarget
{
    private readonly IReadOnlyList<string> _segments;

    public OutputTarget(IReadOnlyList<string> segments)
    {
        _segments = segments;
    }

    public void Set(ref ConvertContext ctx, object? value)
    {
        var count = _segments.Count;
        // An empty path writes nothing. With segments ["object","box","left"] and 0.5, the value
        // ends up at Data.object.box.left.
        if (count == 0) return;
        var group = ctx.Data;
        for (var i = 0; i < count - 1; i++)
        {
            group = group.GetGroup(_segments[i]);
        }

        group.Set(_segments[count - 1], ConvertToNode(value));
    }

    private DataNode ConvertToNode(object? value)
    {
        // Values already built as DataNode, such as the lists and groups from ClassTypeConverter,
        // pass through unchanged.
        if (value is DataNode node) return node;
        return value switch
        {
            int or long => new Int(System.Convert.ToInt32(value)),
            float or double => new Float(System.Convert.ToSingle(value)),
            bool b => new Bool(b),
            System.DateTime dt => new DataNode.DateTime(dt),
            System.DateTimeOffset dto => new DataNode.DateTime(dto.UtcDateTime),
            System.Guid id => new Uuid(id),
            _ => new DataNode.String(value?.ToString() ?? string.Empty),
        };
    }

    private IListBuilder? GetList(IGroupBuilder group)
    {
        var count = _segments.Count;
        // An empty path yields no list, so the append methods do nothing.
        if (count == 0) return null;
        var target = group;
        for (var i = 0; i < count - 1; i++)
        {
            target = target.GetGroup(_segments[i]);
        }

        return target.GetList(_segments[count - 1]);
    }

    public void AppendValue(IGroupBuilder group, DataNode value)
    {
        GetList(group)?.Add(value);
    }

    public void MergeAppendValue(IGroupBuilder group, DataNode value, System.Func<DataNode, bool> uniqueKey)
    {
        var list = GetList(group);
        if (list == null) return;
        // Only a Group value is merged, and only when Find returns a group builder; any other case
        // appends the value as a new element.
        if (value is Group newGroup && list.Find(uniqueKey) is IGroupBuilder existingGroup)
        {
            existingGroup.Merge(newGroup);
            return;
        }

        list.Add(value);
    }
}
