using System.Xml;

namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// Evaluates whether the context's XML reader is at an element node and its content matches a given condition.
/// </summary>
public abstract class ElementContentPredicate : IXmlPredicate
{
    /// <inheritdoc />
    public virtual bool Matches(ref ConvertContext ctx)
    {
        if (ctx.Xml.NodeType == XmlNodeType.Element)
        {
            // ReadInnerXml advances the reader past the element, so a predicate consumes the node
            // even when it returns false.
            var content = ctx.Xml.ReadInnerXml();
            return ContentMatches(ref ctx, content);
        }
        return false;
    }

    /// <summary>
    /// Evaluates whether the element content matches a certain condition.
    /// </summary>
    protected abstract bool ContentMatches(ref ConvertContext ctx, string content);
}
