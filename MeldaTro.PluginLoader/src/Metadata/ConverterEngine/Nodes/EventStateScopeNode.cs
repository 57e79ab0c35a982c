namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Clears the event state cache, merges the child converters and then writes the
/// collected event state key and value into the <see cref="EventState"/> group
/// under <see cref="Key"/> and <see cref="Value"/>.
/// </summary>
public class EventStateScopeNode : ConverterNode
{
    public const string EventState = "__eventState";
    public const string Key = "key";
    public const string Value = "value";

    public override bool Matches(ref ConvertContext ctx)
    {
        return AnyChildMatches(ref ctx);
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        // Clearing first keeps a key or value from an earlier scope from leaking into this one.
        ctx.EventStateCache.ClearCurrentKeyValue();
        MergeChildConverters(ref ctx, false);
        // Written after the children merge, so the group always receives the pair, even when still
        // cleared and no child set it.
        ctx.Data.GetGroup(EventState)
            .Set(Key, ctx.EventStateCache.Key)
            .Set(Value, ctx.EventStateCache.Value);
    }
}
