/*
 * Base for a tree of converter nodes. Matches tests the reader's current position, and Apply
 * merges the node's result into the shared context through MergeInto. Subclasses use the helpers
 * below to walk their child converters while the same context, passed by ref, carries the reader
 * and data.
 */
using System.Xml;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public abstract class ConverterNode()
{
    public required ConverterNode[] ChildConverters { get; init;}
    public void Apply(ref ConvertContext ctx)
    {
        MergeInto(ref ctx);
    }

    public abstract bool Matches(ref ConvertContext ctx);
    
    protected abstract void MergeInto(ref ConvertContext ctx);
    
    /// <summary>
    /// After any child applies, setting i to -1 restarts the scan at the first child, so children
    /// are retried at the current position until a full pass matches none; returns whether any
    /// child applied.
    /// </summary>
    protected virtual bool ApplyChildConverters(ref ConvertContext ctx)
    {
        var any = false;
        for (var i = 0; i < ChildConverters.Length; i++)
        {
            var converter = ChildConverters[i];
            if (!converter.Matches(ref ctx))
            {
                continue;
            }

            any = true;
            converter.Apply(ref ctx);
            i = -1;
        }

        return any;
    }

    /// <summary>
    /// Invokes child converter nodes in the order of definition.
    /// </summary>
    /// <param name="captureUnmatched">Captures unmatched elements and adds it to the DataNode unmatched collection.</param>
    protected void MergeChildConverters(ref ConvertContext ctx, bool captureUnmatched)
    {
        // The current node is handled before the first Read, then the loop repeats on each node
        // until the reader ends; with captureUnmatched, elements below depth 0 that no child
        // matched go to the unmatched handler.
        var reader = ctx.Xml;
        do
        {
            var matchedAny = ApplyChildConverters(ref ctx);
            if (captureUnmatched && !matchedAny && reader != null && reader.NodeType == XmlNodeType.Element && reader.Depth > 0)
            {
                ctx.UnmatchedElementHandler.HandleUnmatchedElement(ref ctx);
            }
        } while (reader.Read());
    }

    /// <summary>
    /// Tests children in order and stops at the first match without applying it.
    /// </summary>
    protected bool AnyChildMatches(ref ConvertContext ctx)
    {
        for (var i = 0; i < ChildConverters.Length; i++)
        {
            if (ChildConverters[i].Matches(ref ctx))
            {
                return true;
            }
        }

        return false;
    }
}
