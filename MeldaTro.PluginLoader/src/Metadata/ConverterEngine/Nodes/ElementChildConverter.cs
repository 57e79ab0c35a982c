using System.Xml;
using System.Xml.Linq;
using MeldaTro.PluginLoader.Metadata.ConverterEngine.Instructions;
using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Matches an XML child element by name and optional attribute predicates,
/// applies the attribute bindings, then either binds simple text content to the
/// optional <see cref="IValueBinding"/> or invokes the enter instructions and
/// merges the child converters over the element's subtree.
///
/// Attribute values are compared ordinally.
/// </summary>
public class ElementChildConverter : ElementNodeBase, IInstructionContainer
{
    /// <summary>
    /// Owns the enter instructions that run before child converters merge over complex content;
    /// simple text bound to the value binding skips them.
    /// </summary>
    private readonly InstructionContainer _instructionContainer;
    /// <summary>
    /// Optional; when null, text content is merged like complex content instead of being bound.
    /// </summary>
    private readonly IValueBinding? _valueBinding;
    
    public ElementChildConverter(XName name, IReadOnlyList<(XName attributeName, string? value)> matchAttributes, AttributeBindings boundAttributes, InstructionContainer instructionContainer,
        IValueBinding? binding = null)
        : base(name, matchAttributes, boundAttributes)
    {
        _instructionContainer = instructionContainer;
        _valueBinding = binding;
    }

    /// <summary>
    /// Single reader dispatch: checks element position, name, and attribute predicates
    /// in one pass over the current reader state without reflection.
    /// </summary>
    internal static bool ElementMatches(
        ref ConvertContext ctx,
        XName name,
        IReadOnlyList<(XName attributeName, string? value)> matchAttributes)
    {
        XmlReader reader = ctx.Xml;

        // Fails fast unless the reader sits on an element start; attribute predicates are only
        // tested after the name matches.
        if (reader.NodeType != XmlNodeType.Element || !reader.NameMatches(name))
        {
            return false;
        }

        for (int i = 0; i < matchAttributes.Count; i++)
        {
            (XName attrName, string? expectedValue) = matchAttributes[i];
            string? actual = reader.GetAttribute(attrName);
            // A missing attribute never matches; a null expected value only requires the attribute
            // to be present, any value.
            if (actual is null || (expectedValue is not null && !actual.Equals(expectedValue, StringComparison.Ordinal)))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>Merges the element's content using a subtree reader, then
    /// skips back so the parent's interleaved loop resumes correctly.</summary>
    protected override void MergeContent(ref ConvertContext ctx)
    {
        using XmlReader subtree = ctx.Xml.ReadSubtree();
        // ReadSubtree starts with the element at depth 0. Skip it before
        // peeking at the content, otherwise every subtree node appears to be at
        // depth 0 and element-valued variable bindings are mistaken for complex
        // element content.
        if (!subtree.Read() || !subtree.Read())
        {
            // No content after the start element (for example a self-closing element); advancing
            // the outer reader keeps the parent loop from reprocessing this element.
            ctx.Xml.Read();
            return;
        }

        // Skips comments, processing instructions and insignificant whitespace so the switch sees
        // the first real content node.
        XmlNodeType content = subtree.MoveToContent();
        if (content == XmlNodeType.None)
        {
            ctx.Xml.Read();
            return;
        }

        // Pattern-match the first child to determine content type
        switch (content)
        {
            case XmlNodeType.Text:
            case XmlNodeType.CDATA:
            case XmlNodeType.SignificantWhitespace:
                if (_valueBinding is not null)
                {
                    // Only the first text node is bound, trimmed; mixed content after it is not
                    // read.
                    string text = subtree.Value.Trim();
                    _valueBinding.Apply(ref ctx, text);
                    return;
                }

                // No variable bound — fall through to complex content merge
                ConvertContext subtreeCtx = ctx with { Xml = subtree };
                _instructionContainer.InvokeEnterInstructions(ref subtreeCtx);
                // Child merge runs on the subtree; disposing it at method exit moves the outer
                // reader past the element's end tag.
                MergeChildConverters(ref subtreeCtx, true);
                return;
            default:
                ConvertContext complexSubtreeCtx = ctx with { Xml = subtree };
                _instructionContainer.InvokeEnterInstructions(ref complexSubtreeCtx);
                MergeChildConverters(ref complexSubtreeCtx, true);
                return;
        }
    }

    public void AddEnterInstruction(IInstruction instruction)
    {
        _instructionContainer.AddEnterInstruction(instruction);
    }
}
