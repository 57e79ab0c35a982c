/*
 * Scope node that clears the current key and value in the event-state cache, merges its children,
 * then writes the cache's key and value into the "__eventState" data group. It matches when any
 * child matches.
 */
namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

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
        ctx.EventStateCache.ClearCurrentKeyValue();

        MergeChildConverters(ref ctx, upToMe: false);

        // Runs after the children, so it reads the cache as they left it.
        ctx.Data.GetGroup(EventState)
            .Set(Key, ctx.EventStateCache.Key)
            .Set(Value, ctx.EventStateCache.Value);
    }
}
