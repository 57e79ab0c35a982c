using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

/// <summary>
/// A node that matches an element and binds its content to a value.
/// </summary>
public class ElementValueBindingNode(
    XName name,
    IReadOnlyList<(XName Name, string Value)> matchAttributes,
    AttributeBindings boundAttributes,
    IValueBinding binding) : ElementNodeBase(name, matchAttributes, boundAttributes)
{
    protected override void MergeContent(ref ConvertContext ctx)
    {
        // Reads the whole inner XML, so child markup ends up in the value; surrounding whitespace
        // is trimmed, e.g. " 42 " becomes "42".
        var value = ctx.Xml.ReadInnerXml().Trim();
        binding.Apply(ref ctx, value);
    }
}
