/*
 * Maps attribute names to value bindings and applies the binding for the reader's current
 * attribute, if one exists.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

public class AttributeBindings : Dictionary<XName, IValueBinding>
{
    public void Apply(ref ConvertContext ctx)
    {
        var xml = ctx.Xml;

        if (xml.NodeType != XmlNodeType.Attribute)
        {
            return;
        }

        // Namespace URI is part of the key, so an unqualified entry won't match a namespaced
        // attribute.
        var name = XName.Get(xml.LocalName, xml.NamespaceURI);

        if (TryGetValue(name, out var binding))
        {
            binding.Apply(ref ctx, xml.Value);
        }
    }
}
