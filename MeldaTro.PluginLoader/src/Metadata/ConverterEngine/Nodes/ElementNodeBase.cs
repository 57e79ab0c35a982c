using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Base class for nodes that match an XML child element: shared constructor,
/// <see cref="ElementName"/>, and the <see cref="Matches"/> implementation.
/// </summary>
public abstract class ElementNodeBase : ConverterNode
{
    private readonly XName _name;
    private readonly IReadOnlyList<(XName attributeName, string? value)> _matchAttributes;
    private readonly AttributeBindings _attributes;

    protected ElementNodeBase(
        XName name,
        IReadOnlyList<(XName attributeName, string? value)> matchAttributes,
        AttributeBindings boundAttributes)
    {
        _name = name;
        _matchAttributes = matchAttributes;
        _attributes = boundAttributes;
    }

    internal override XName ElementName => _name;

    /// <summary>Delegates to the shared static matcher — no reflection required.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override bool Matches(ref ConvertContext ctx) =>
        ElementChildConverter.ElementMatches(ref ctx, _name, _matchAttributes);

    /// <summary>
    /// Element-bound node path:
    /// 1. Apply attribute bindings (AttributeBindings during attribute iteration)
    /// 2. Merge the element content (see <see cref="MergeContent"/>)
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    protected override void MergeInto(ref ConvertContext ctx)
    {
        // Phase 1 — attributes
        System.Xml.XmlReader reader = ctx.Xml;
        // Elements without attributes go straight to content merging.
        if (reader.MoveToFirstAttribute())
        {
            do
            {
                // Every attribute on the element is offered to the bindings, not only the ones
                // used as match predicates.
                _attributes.Apply(ref ctx);
            }
            while (reader.MoveToNextAttribute());

            // Must return the reader to the element before content is read; MergeContent expects
            // it positioned on the element start.
            if (!reader.MoveToElement())
            {
                return;
            }
        }

        // Phase 2 — element content
        // Subtree is created inside MergeContent, after the node is confirmed
        // to have being matched, avoiding the ReadSubtree cost on unmatched elements.
        MergeContent(ref ctx);
    }

    /// <summary>
    /// Implemented by concrete subclasses to handle how the element's content/sub-tree
    /// is read and merged — differs between <see cref="Nodes.ElementChildConverter"/>
    /// and <see cref="Nodes.ElementValueBindingNode"/>.
    /// </summary>
    protected abstract void MergeContent(ref ConvertContext ctx);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal bool MatchesAttributesOnly(ref ConvertContext ctx)
    {
        System.Xml.XmlReader reader = ctx.Xml;
        for (int i = 0; i < _matchAttributes.Count; i++)
        {
            (XName attrName, string? expectedValue) = _matchAttributes[i];
            string? actual = reader.GetAttribute(attrName);
            if (actual is null || (expectedValue is not null && !actual.Equals(expectedValue, StringComparison.Ordinal)))
            {
                return false;
            }
        }

        return true;
    }
}
