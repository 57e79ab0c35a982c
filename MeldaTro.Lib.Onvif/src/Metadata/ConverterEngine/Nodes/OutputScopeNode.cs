/*
 * Redirects child output into a nested data group, leaving the caller's context unchanged.
 */
using MeldaTro.Metadata.DataNode;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

/// <summary>
/// A node that switches to another output group for the duration of its child nodes.
/// </summary>
public class OutputScopeNode(string[] targetPathSegments) : ConverterNode
{
    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        MergeChildConverters(ref ctx, upToMe: false);
    }

    protected override bool ApplyChildConverters(ref ConvertContext ctx)
    {
        var tempData = ctx.Data as IGroupBuilder;
        // Descends from the current group one segment at a time; e.g. ["a","b"] reaches group a,
        // then its child b. No segments leave Data as it is.
        for (var i = 0; i < targetPathSegments.Length; i++)
        {
            tempData = tempData.GetGroup(targetPathSegments[i]);
        }

        // The children get a copy, so the caller's own Data is untouched afterwards.
        var tempCtx = ctx with
        {
            Data = tempData!
        };

        return base.ApplyChildConverters(ref tempCtx);
    }
}
