/*
 * XmlReader and XElement helpers used by the converter for name matching, attribute lookup and
 * moving to elements at a given depth.
 */
using System.Xml;
using System.Xml.Linq;

namespace MeldaTro.Lib.Onvif.Metadata;

public static class XmlExtensions
{
    public static bool NameMatches(this XmlReader xml, XName name) =>
        xml.NamespaceURI == name.NamespaceName && xml.LocalName == name.LocalName;

    /// <summary>
    /// An empty namespace looks the attribute up by local name only.
    /// </summary>
    public static string? GetAttribute(this XmlReader xml, XName name) => string.IsNullOrEmpty(name.NamespaceName)
        ? xml.GetAttribute(name.LocalName)
        : xml.GetAttribute(name.LocalName, name.NamespaceName);

    /// <summary>
    /// Returns true without moving when the reader is already on an element at that depth.
    /// Otherwise it reads forward past nodes at any other depth, and returns false at the end of
    /// input or when the reader reports None.
    /// </summary>
    public static bool ReadToNextElementAtDepth(this XmlReader xml, int depth)
    {
        while (xml.NodeType != XmlNodeType.Element || xml.Depth != depth)
        {
            if (!xml.Read()) return false;
            if (xml.NodeType == XmlNodeType.None) return false;
        }

        return true;
    }
    
    public static XAttribute GetRequiredAttribute(this XElement element, XName name)
    {
        var attribute = element.Attribute(name);
        if (attribute == null)
        {
            // Throws a plain Exception whose message includes the element's XML.
            throw new Exception($"required attribute \"{name}\" is missing:\n{element}");
        }
        return attribute;
    }
}
