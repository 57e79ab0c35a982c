/*
 * Matches an XML element by name and by exact attribute values. It then runs the element's enter
 * instructions and child converters over a reader limited to that element's content.
 */
using System.Xml;
using System.Xml.Linq;
using MeldaTro.Lib.Onvif.Metadata.ValueBindings;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine.Nodes;

public class ElementChildConverter : ElementNodeBase, IInstructionContainer
{
	private InstructionContainer instrContainer;

	public ElementChildConverter(XName name,
					  IReadOnlyList<(XName name, string val)> matchAttributes,
					  AttributeBindings boundAttributes,
					  InstructionContainer instructionContainer)
		: base(name, matchAttributes, boundAttributes)
	{
		instrContainer = instructionContainer;
	}

	/// <summary>
	/// Fails unless the reader is on an element. Attributes not in the list are ignored, an empty
	/// list matches on the name alone, and values are compared ordinally.
	/// </summary>
	internal static bool ElementMatches(ref ConvertContext ctx, XName name, IReadOnlyList<(XName name, string val)> matchAttributes)
	{
		XmlReader xml = ctx.Xml;
		if (xml.NodeType != XmlNodeType.Element || !xml.NameMatches(name))
		{
			return false;
		}

		for (int i = 0; i < matchAttributes.Count; i++)
		{
			(XName attributeName, string val) = matchAttributes[i];
			string? attributeValue = xml.GetAttribute(attributeName);
			if (attributeValue is null || !attributeValue.Equals(val, StringComparison.Ordinal))
			{
				return false;
			}
		}

		return true;
	}

	protected override void MergeContent(ref ConvertContext ctx)
	{
		using XmlReader subtree = ctx.Xml.ReadSubtree();
		// The first Read of a fresh subtree reader positions it on the root element itself.
		if (!subtree.Read()) // read passed root node
		{
			return;
		}

		// The second Read fails for a self-closing element such as <a/>, whose subtree holds
		// nothing after the root. In that case no instructions or children run.
		if (!subtree.Read() || subtree.MoveToContent() == XmlNodeType.None) // make subtree contain no content (only root)
		{
			ctx.Xml.Read(); // empty node
			return;
		}

		// Children get the subtree reader, so they cannot read past this element. Enter
		// instructions run before the children.
		ConvertContext newCtx = ctx with { Xml = subtree };
		instrContainer.InvokeEnterInstructions(ref newCtx);
		MergeChildConverters(ref newCtx);
	}

	public void AddEnterInstruction(IInstruction instruction) => instrContainer.AddEnterInstruction(instruction);
}
