/*
 * Base for predicates that test the full inner XML of the current element, with subclasses
 * supplying the text test.
 */
using System.Xml;

namespace MeldaTro.PluginLoader.Metadata;

public abstract class ElementContentPredicate : IXmlPredicate
{
    public virtual bool Matches(ref ConvertContext ctx)
    {
        if (ctx.Xml.NodeType == XmlNodeType.Element)
        {
            // ReadInnerXml moves the reader past the end tag whether or not the content matches.
            var innerXml = ctx.Xml.ReadInnerXml();
            return ContentMatches(ref ctx, innerXml);
        }

        return false;
    }

    protected abstract bool ContentMatches(ref ConvertContext ctx, string content);
}   
