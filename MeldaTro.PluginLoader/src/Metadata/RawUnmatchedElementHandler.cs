/*
 * Records XML elements that no template matched into the conversion result. An ONVIF SimpleItem in
 * the schema namespace becomes a name/value entry in the "unknown" group. Any other element is
 * stored in the "unknownXml" list with its namespace, local name, attributes and inner XML. Both
 * paths consume the element with ReadInnerXml, so the reader moves past it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Alvezo.Metadata;
using MeldaTro.PluginLoader.Metadata.ConverterEngine;

namespace MeldaTro.PluginLoader.Metadata;

public class RawUnmatchedElementHandler : IUnmatchedElementHandler
{
    private const string OnvifNamespace = "http://www.onvif.org/ver10/schema";
    private const string SimpleItem = nameof(SimpleItem);

    public void HandleUnmatchedElement(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;

        if (xml is not null && xml.LocalName == SimpleItem && xml.NamespaceURI == OnvifNamespace)
        {
            HandleSimpleItem(ref ctx);
            return;
        }

        HandleXml(ref ctx);
    }

    private void HandleXml(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;
        var grp = ctx.Data.GetList("unknownXml")
            .AddGroup()
            .Set("namespace", xml.NamespaceURI)
            .Set("name", xml.LocalName);

        if (xml.MoveToFirstAttribute())
        {
            var list = grp.GetList("attributes");
            do
            {
                list
                    .AddGroup()
                    .Set("namespace", xml.NamespaceURI)
                    .Set("name", xml.LocalName)
                    .Set("value", xml.Value);
            } while (xml.MoveToNextAttribute());
        }

        // always move back to the element (not modifiable in called functions via ctx.Xml)
        if (xml.NodeType == XmlNodeType.Attribute)
        {
            xml.MoveToElement();
        }

        // Called on the element, this returns the child markup without the element's own tag; on
        // an attribute node it would return only the attribute text.
        grp.Set("value", xml.ReadInnerXml());
    }

    private void HandleSimpleItem(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;
        var name = xml.GetAttribute("Name");
        var value = xml.GetAttribute("Value");
        // Items whose Name or Value is missing or blank are dropped, but still consumed below.
        if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
        {
            ctx.Data.GetGroup("unknown").Set(name, value);
        }

        xml.ReadInnerXml();
    }
}
