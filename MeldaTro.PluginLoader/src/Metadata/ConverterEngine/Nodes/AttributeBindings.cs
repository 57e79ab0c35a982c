using System.Xml;
using System.Xml.Linq;

using MeldaTro.PluginLoader.Metadata.ValueBindings;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;

/// <summary>
/// Associates <see cref="IValueBinding"/> instances with XML
/// attributes. Keyed by <see cref="XName"/>, which encodes the namespace URI in
/// <see cref="XName.Namespace"/> — no prefix resolution is needed at runtime.
/// </summary>
public class AttributeBindings : Dictionary<XName, IValueBinding>
{
    /// <summary>
    /// Built lazily on the first Apply; entries added to the dictionary afterwards are not seen by
    /// this lookup.
    /// </summary>
    private Dictionary<(string NamespaceName, string LocalName), IValueBinding>? _stringKeyMap;

    /// <summary>
    /// Called while the reader is positioned on an attribute.
    /// Looks up the attribute's namespace and local name and, if a binding exists,
    /// applies it using the current attribute value.
    /// </summary>
    public void Apply(ref ConvertContext ctx)
    {
        XmlReader reader = ctx.Xml;

        // Attribute context is only available when the reader is positioned on an attribute
        if (reader.NodeType != XmlNodeType.Attribute)
        {
            return;
        }

        // No bindings means no lookup table is built and nothing is applied.
        if (Count is 0)
        {
            return;
        }

        // Lookup by the (namespace, local name) string pair, built once from the XName keys.
        Dictionary<(string NamespaceName, string LocalName), IValueBinding>? stringKeyMap = _stringKeyMap;
        if (stringKeyMap is null)
        {
            // Keys are (namespace URI, local name) so they compare directly with
            // XmlReader.NamespaceURI and LocalName without allocating an XName per attribute.
            stringKeyMap = new Dictionary<(string NamespaceName, string LocalName), IValueBinding>(Count);
            foreach (KeyValuePair<XName, IValueBinding> pair in this)
            {
                stringKeyMap[(pair.Key.NamespaceName, pair.Key.LocalName)] = pair.Value;
            }

            _stringKeyMap = stringKeyMap;
        }

        // Attributes without a binding, including namespace declarations, are ignored.
        if (!stringKeyMap.TryGetValue((reader.NamespaceURI, reader.LocalName), out IValueBinding? binding))
        {
            return;
        }

        binding.Apply(ref ctx, reader.Value);
    }
}
