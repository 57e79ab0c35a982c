/*
 * Gathers what the child converters produce into one new group node, then adds that group to a
 * list output target. Whether this node matches depends only on its children. The group is added
 * only when a child matched and the group ended up with at least one property. When a grouping
 * property is set and present, the group goes to MergeAppendValue with a predicate that picks
 * existing groups whose grouping property has an equal value.
 */
using System;
using MeldaTro.PluginLoader.Metadata.ConverterEngine;
using Alvezo.Metadata;
using MeldaTro.PluginLoader.Metadata.ValueBindings;
using DataNode = Alvezo.Metadata.DataNode;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

public class AppendToConverterNode : ConverterNode
{
    private readonly OutputTarget _target;
    /// <summary>
    /// Null when the template had no GroupBy attribute, which means the group is always appended
    /// plainly.
    /// </summary>
    string _groupBy;

    public AppendToConverterNode(
        OutputTarget target,
        string groupBy
    )
    {
        _target = target;
        _groupBy = groupBy;
    }

    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        MergeChildConverters(ref ctx, false);
    }

    protected override bool ApplyChildConverters(ref ConvertContext ctx)
    {
        var builder = DataNode.CreateGroup();
        // Children write into the fresh builder instead of ctx.Data, so their output is collected
        // as one item before deciding where it goes.
        var childCtx = ctx with { Data = builder };

        var childMatched = base.ApplyChildConverters(ref childCtx);

        var item = builder.Build();

        // Children that matched but bound nothing leave an empty group, which is dropped.
        if (childMatched && item.Properties.Count > 0)
        {
            // A group that lacks the grouping property falls back to a plain append.
            if (_groupBy is not null && item.TryGetValue(_groupBy, out var groupValue))
            {
                _target.MergeAppendValue(
                    ctx.Data,
                    item,
                    n => n is DataNode.Group g && g.TryGetValue(_groupBy, out var v) && v.Equals(groupValue));
            }
            else
            {
                _target.AppendValue(ctx.Data, item);
            }
        }

        return childMatched;
    }
}
