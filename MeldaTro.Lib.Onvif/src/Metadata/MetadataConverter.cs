/*
 * Reads an ONVIF metadata stream with XmlReader and looks for Event elements in the tt schema
 * namespace, handing each one's subtree to a per-event reader. A shared name table is pre-filled
 * with the element and namespace names, so the reader's atomized strings match these constants.
 */
using System.Buffers;
using System.Buffers.Text;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using MeldaTro.Metadata.DataNode;

namespace MeldaTro.Lib.Onvif.Metadata;

public class MetadataConverter
{
    /// <summary>
    /// Shared by every reader this class creates; pre-adding the names lets readers reuse those
    /// string instances.
    /// </summary>
    private static readonly XmlNameTable NameTable = CreateNameTable();

    public static XmlNameTable CreateNameTable()
    {
        var nameTable = new NameTable();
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
            NameTable = NameTable
        };
        
        var xml = XmlReader.Create(s, readerSettings);
        // Advances past everything before the first MetadataStream element in the tt namespace.
        xml.ReadToFollowing(Elements.MetadataStream, Namespaces.Tt);
    }

    private void ReadMetadataStream(XmlReader xml)
    {
        // the first MetadataStream element should be among the first nodes
        // anything before it is probably some header that would break the reader.
        do
        {
            // MoveToContent skips declarations, whitespace and comments, so the loop stops on the
            // first element.
            if (xml.MoveToContent() == XmlNodeType.Element)
            {
                break;
            }
        } while (xml.Read());
        
        do
        {
            if (xml is { NamespaceURI: Namespaces.Tt, Name: Elements.Event })
            {
                // ReadSubtree yields a reader limited to this Event element, so the event reader
                // cannot consume its siblings.
                var subtree = xml.ReadSubtree();
                ReadNotificationEvent(subtree);
            }
        } while (xml.ReadToFollowing(Elements.MetadataStream, Namespaces.Tt));
    }

    private void ReadNotificationEvent(XmlReader xml)
    {
        
    }

    #region XML constants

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
    #endregion
}
