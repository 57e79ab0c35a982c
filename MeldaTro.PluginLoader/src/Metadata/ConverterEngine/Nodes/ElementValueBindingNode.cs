using System.Xml.Linq;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Matches an XML child element by name and optional attribute predicates.
/// The element's trimmed <c>InnerXml</c> is read and passed to the
/// configured <see cref="IValueBinding"/>.
///
/// Used for simple scalar elements.
/// </summary>
public class ElementValueBindingNode : ElementNodeBase
{
    private readonly IValueBinding _binding;

    public ElementValueBindingNode(
        XName name,
        IReadOnlyList<(XName attributeName, string? value)> matchAttributes,
        AttributeBindings boundAttributes,
        IValueBinding binding)
        : base(name, matchAttributes, boundAttributes)
    {
        _binding = binding;
    }

    /// <summary>
    /// Reads the element's inner XML using <see cref="System.Xml.XmlReader.ReadInnerXml"/>,
    /// trims it and applies the binding to it.
    /// </summary>
    protected override void MergeContent(ref ConvertContext ctx)
    {
        // Always MUST CALL! the .TRIM(), because the value are read from the raw XML
        // So if formatting is applied in file, white spaces can be included into the values!
        // Read inner XML and pass it to the binding
        string rawInnerXml = ctx.Xml.ReadInnerXml().Trim();
        // An empty element yields an empty string, which is still applied.
        _binding.Apply(ref ctx, rawInnerXml);
    }
}
