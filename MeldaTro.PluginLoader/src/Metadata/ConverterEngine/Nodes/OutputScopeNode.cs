using static Alvezo.Metadata.DataNode;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Writes all child output into a nested group at the resolved target path, creating any missing groups along the way.
/// Groups are immediately visible to sibling nodes (read-while-build).
/// </summary>
/// <example>
///  <code>
/// new OutputScopeNode(["ObjectMetadataStream", "Video", "VideoAnalytics"])
/// <![CDATA[<Output target="ObjectMetadataStream/Video/VideoAnalytics" value="{{dateTime}}" />]]>
/// </code>
/// </example>
public class OutputScopeNode : ConverterNode
{
    private readonly string[] _targetPathSegments;

    public OutputScopeNode(string[] targetPathSegments)
    {
        this._targetPathSegments = targetPathSegments;
    }

    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        MergeChildConverters(ref ctx, false);
    }

    /// <summary>
    /// Only child application is redirected into the nested group; the outer context's data target
    /// is left unchanged.
    /// </summary>
    protected override bool ApplyChildConverters(ref ConvertContext ctx)
    {
        // Create or obtain the target group
        int pathSegmentsAmount = _targetPathSegments.Length;

        IGroupBuilder parentBuilder = ctx.Data;
        for (int i = 0; i < pathSegmentsAmount; i++)
        {
            // GetGroup is called per segment, for example ["A","B"] gives A then A/B; an empty
            // array writes into the current group.
            parentBuilder = parentBuilder.GetGroup(_targetPathSegments[i]);
        }

        ConvertContext newCtx = ctx with { Data = parentBuilder };

        return base.ApplyChildConverters(ref newCtx);
    }
}
