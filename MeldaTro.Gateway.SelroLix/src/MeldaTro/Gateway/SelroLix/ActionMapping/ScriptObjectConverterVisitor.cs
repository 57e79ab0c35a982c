/*
 * Turns a metadata data-node tree into Scriban runtime values: groups become script objects, lists
 * become script arrays, and leaf nodes yield their raw values. Each visit leaves its result in one
 * shared field, and composite nodes read that field right after visiting each child. Object
 * therefore holds the converted root once the top-level visit returns.
 */
using Alvezo.Metadata;
using Alvezo.Metadata.Visitors;
using Scriban.Runtime;
using System.Collections.Generic;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public class ScriptObjectConverterVisitor : DataVisitor
{
    private object? _obj;

    public ScriptObjectConverterVisitor()
    {

    }

    public object? Object => _obj;

    public override void VisitGroup(DataNode.Group group)
    {
        var obj = new ScriptObject();

        foreach (var (key, value) in group.Properties)
        {
            Visit(value);
            // The field is read right after the child visit, before the next child overwrites it.
            // The third argument marks the member read-only.
            obj.SetValue(key, _obj, true);
        }

        _obj = obj;
    }

    public override void VisitList(DataNode.List list)
    {
        var l = new ScriptArray();

        foreach (var element in list.Elements)
        {
            Visit(element);
            l.Add(_obj);
        }

        _obj = l;
    }

    public override void VisitBool(DataNode.Bool b)
        => _obj = b.Value;

    public override void VisitFloat(DataNode.Float f)
        => _obj = f.Value;

    public override void VisitInt(DataNode.Int i)
        => _obj = i.Value;

    public override void VisitString(DataNode.String s)
        => _obj = s.Value;

    public override void VisitUuid(DataNode.Uuid uuid)
        => _obj = uuid.Value;

    public override void VisitDateTime(DataNode.DateTime d)
        => _obj = d.Value;

    public override void VisitDateTimeOffset(DataNode.DateTimeOffset d)
        => _obj = d.Value;

    public override void VisitTimeSpan(DataNode.TimeSpan t)
        => _obj = t.Value;
}
