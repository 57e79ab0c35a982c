/*
 * Records elements that no template matched. An ONVIF SimpleItem becomes a Name-to-Value entry in
 * the "unknown" group. Any other element is added to the "unknownXml" list with its namespace,
 * local name, attributes and inner XML.
 */
using System.Xml;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata;

public class RawUnmatchedElementHandler : IUnmatchedElementHandler
{
    private const string OnvifNamespace = "http://www.onvif.org/ver10/schema";
    private const string SimpleItem = "SimpleItem";
    
    public void HandleUnmatchedElement(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;
        if (xml is { LocalName: SimpleItem, NamespaceURI: OnvifNamespace })
        {
            HandleSimpleItem(ref ctx);
            return;
        } 
        HandleXml(ref ctx);
    }

    private void HandleXml(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;
        // Each unmatched element gets its own group in the list, so repeated elements are all
        // kept.
        var target = ctx.Data.GetList("unknownXml").AddGroup()
            .Set("namespace", xml.NamespaceURI)
            .Set("name", xml.LocalName);
        if (xml.MoveToFirstAttribute())
        {
            var attributes = target.GetList("attributes");
            do
            {
                attributes.AddGroup()
                    .Set("namespace", xml.NamespaceURI)
                    .Set("name", xml.LocalName)
                    .Set("value", xml.Value);
            } while (xml.MoveToNextAttribute());
            // Moves from the last attribute back to the element; ReadInnerXml on an attribute node
            // would return only that attribute's text.
            xml.MoveToElement();
        }
        target.Set("value", xml.ReadInnerXml());
    }

    private void HandleSimpleItem(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;
        var name = xml.GetAttribute("Name");
        var value = xml.GetAttribute("Value");
        // Items with a missing or blank Name or Value are dropped without a record.
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value)) return;
        ctx.Data.GetGroup("unknown").Set(name, value);
    }
}
