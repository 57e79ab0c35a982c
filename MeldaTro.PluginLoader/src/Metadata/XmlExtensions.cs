using System.Xml;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;

namespace MeldaTro.PluginLoader.Metadata;

public static class XmlExtensions
{
    public static bool NameMatches(this XmlReader xml, XName name)
    {
        return xml.NamespaceURI == name.NamespaceName && xml.LocalName == name.LocalName;
    }

    public static string? GetAttribute(this XmlReader xml, XName name)
    {
        if (string.IsNullOrEmpty(name.NamespaceName))
        {
            // An empty namespace looks up the attribute by local name only.
            return xml.GetAttribute(name.LocalName);
        }

        return xml.GetAttribute(name.LocalName, name.NamespaceName);
    }

    /// <summary>
    /// Reads the next elements until a start element at the specified depth is found
    /// WARNING: This method changes the reader's current position. You CANNOT rely on XmlReader.Depth 
    /// after calling this method to determine the original depth of the element you were processing!
    /// If you need to preserve depth information, capture it before calling this method.
    /// </summary>
    /// <param name="xml">The XmlReader instance</param>
    /// <param name="logger">logger instance</param>
    /// <param name="depth">The depth level to search for</param>
    /// <param name="cancellationToken">Cancellation token to cancel the operation</param>
    /// <param name="maxIterations">Maximum number of iterations to prevent infinite loops</param>
    /// <returns>True if an element at the specified depth was found, false otherwise</returns>
    public static bool ReadToNextElementAtDepth(this XmlReader xml, ILogger logger, int depth, string? logContext, CancellationToken cancellationToken = default, int maxIterations = 10000)
    {
        int iterations = 0;
        try
        {
            while (iterations < maxIterations && !cancellationToken.IsCancellationRequested)
            {
                if (xml.NodeType == XmlNodeType.Element && xml.Depth == depth)
                {
                    return true;
                }

                // Returns false on read errors instead of throwing; callers treat that the same as
                // the end of the stream.
                if (!xml.Read())
                {
                    return false;
                }

                // Check if reader is in an invalid state
                if (xml.ReadState == ReadState.Error || xml.NodeType == XmlNodeType.None)
                {
                    return false;
                }

                // Only nodes actually read count towards maxIterations, so a long run of skipped
                // nodes can end the search with false.
                iterations++;
            }

            return false;
        }
        catch (OperationCanceledException e)
        {
            logger.LogWarning(e, "XML read operation was canceled after {Iterations} iterations", iterations);
            return false;
        }
        catch (XmlException xmlEx)
        {
            logger.LogError(xmlEx, "XML read error after {Iterations} iterations : {message} from source: {logContext}", iterations, xmlEx.Message, logContext ?? "undefined");
            return false;
        }
    }

    public static XAttribute GetRequiredAttribute(this XElement element, XName name)
    {
        var attribute = element.Attribute(name);
        if (attribute == null)
        {
            throw new Exception($"required attribute \"{name}\" is missing:\n{element}");
        }

        return attribute;
    }
}
