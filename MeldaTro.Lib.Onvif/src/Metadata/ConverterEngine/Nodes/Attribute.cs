/*
 * Reads one attribute of the reader's current node and hands its text to a value binding. The node
 * matches only when that attribute is present, so a missing attribute never reaches the binding.
 */
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

public class Attribute : ConverterNode
{
	private XName _name;
	private IValueBinding bindValue;

	public Attribute(XName name, IValueBinding binding)
	{
		_name = name;
		bindValue = binding;
	}

	public override bool Matches(ref ConvertContext ctx)
	{
		return ctx.Xml.GetAttribute(_name) is not null;
	}

	protected override void MergeInto(ref ConvertContext ctx)
	{
		string val = ctx.Xml.GetAttribute(_name) ?? string.Empty;
		bindValue.Apply(ref ctx, val);
	}
}
