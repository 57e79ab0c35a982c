/*
 * Converter node that matches when the current XML element carries the named attribute, and on
 * merge passes that attribute's text to its value binding.
 */
using System.Xml.Linq;
using MeldaTro.PluginLoader.Metadata.ConverterEngine;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

public class Attribute : ConverterNode
{
    XName AttrName { get; }
    IValueBinding Binding { get; }

    public Attribute(XName name, IValueBinding binding)
    {
        AttrName = name;
        Binding = binding;
    }

    public override bool Matches(ref ConvertContext ctx)
    {
        return ctx.Xml.GetAttribute(AttrName) is not null;
    }

    protected override void MergeInto(ref ConvertContext ctx)
    {
        // An absent attribute gives the binding an empty string, not null.
        var attrVal = ctx.Xml.GetAttribute(AttrName) ?? string.Empty;

        Binding.Apply(ref ctx, attrVal);
    }
}
