using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Base class for a node that matches an element and merges the attributes.
/// </summary>
/// <param name="name">The element name.</param>
/// <param name="matchAttributes">The attributes required to match this element.</param>
/// <param name="boundAttributes">The attribute bindings to merge if the element matches.</param>
public abstract class ElementNodeBase(
    XName name,
    IReadOnlyList<(XName Name, string Value)> matchAttributes,
    AttributeBindings boundAttributes) : ConverterNode
{
    /// <summary>
    /// Matching is delegated so every element node shares the same name and required-attribute
    /// test.
    /// </summary>
    public sealed override bool Matches(ref ConvertContext ctx)
    {
        return ElementChildConverter.ElementMatches(ref ctx, name, matchAttributes);
    }

    protected sealed override void MergeInto(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;

        // Every attribute is offered to the bindings; attributes without a binding are skipped.
        if (xml.MoveToFirstAttribute())
        {
            do
            {
                // apply bindings
                boundAttributes.Apply(ref ctx);

            } while (xml.MoveToNextAttribute());

            // The reader must be back on the element before content is read; if that fails,
            // content merging is skipped.
            if (!xml.MoveToElement())
            {
                return;
            }
        }

        // Also reached when the element has no attributes, because the reader is still on the
        // element.
        MergeContent(ref ctx);
    }
    protected abstract void MergeContent(ref ConvertContext ctx);
}
