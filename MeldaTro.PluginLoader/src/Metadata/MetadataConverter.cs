/*
 * Reads metadata XML from a stream with a reader built on one shared, prepopulated name table.
 * ConvertStream positions the reader at the first MetadataStream element in the tt namespace.
 * ReadMetadataStream walks each such element and hands every Event element it lands on to
 * ReadNotificationEvent as a separate subtree reader.
 */
using System.Xml;
using static Alvezo.Metadata.DataNode;

namespace MeldaTro.PluginLoader.Metadata;

public class MetadataConverter
{
    private static class Elements
    {
        public const string MetadataStream = "MetadataStream";
        public const string Event = "Event";
        public const string NotificationMessage = "NotificationMessage";
    }
    
    private static class Namespaces
    {
        public const string Tt = "http://www.onvif.org/ver10/schema";
    }

    /// <summary>
    /// Names added here are atomized once, so readers built with this table reuse the same string
    /// instances for these names.
    /// </summary>
    private static readonly XmlNameTable NameTable = CreateNameTable();

    public static XmlNameTable CreateNameTable()
    {
        var nameTable = new System.Xml.NameTable();
        nameTable.Add(Elements.MetadataStream);
        nameTable.Add(Elements.Event);
        nameTable.Add(Elements.NotificationMessage);
        nameTable.Add(Namespaces.Tt);
        return nameTable;
    }

    public void ConvertStream(Stream s)
    {
        var readerSettings = new XmlReaderSettings
        {
            NameTable = MetadataConverter.NameTable
        };

        var reader = XmlReader.Create(s, readerSettings);
        // Leaves the reader on the first tt:MetadataStream element, or at the end of input if
        // there is none.
        reader.ReadToFollowing(Elements.MetadataStream, Namespaces.Tt);
    }

    private void ReadMetadataStream(XmlReader xml)
    {
        do
        {
            // Skips whitespace, comments and other non-element nodes until an element or the end
            // of input.
            while (xml.MoveToContent() != XmlNodeType.Element && xml.Read())
            {
            }

            // Name is the qualified name as written in the document, and it is compared together
            // with the namespace URI.
            if (xml is { NamespaceURI: Namespaces.Tt, Name: Elements.Event })
            {
                // ReadSubtree limits the event reader to this element and its descendants.
                ReadNotificationEvent(xml.ReadSubtree());
            }
        } 
        while (xml.ReadToFollowing(Elements.MetadataStream, Namespaces.Tt));
    }

    private void ReadNotificationEvent(XmlReader xml)
    {
        
    }
}
