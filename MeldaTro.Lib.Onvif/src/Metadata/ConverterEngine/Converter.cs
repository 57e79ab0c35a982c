/*
 * Converts one XML element into a built DataNode group. It first records the element's namespace
 * declarations in the shared namespace manager. It then builds a ConvertContext and runs the enter
 * instructions. Next it reads the element's subtree node by node, applying every top-level
 * converter whose Matches returns true at each node. Any exception is logged, and the data
 * collected up to that point is still built and returned.
 */
using System.Xml;
using Microsoft.Extensions.Logging;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

public class Converter
{
    private readonly InstructionContainer _instructionContainer;
    private readonly ConverterNode[] _converters;
    private readonly ILogger _logger;

    internal Converter(InstructionContainer instructionContainer, IEnumerable<ConverterNode> converters, ILogger logger)
    {
        _instructionContainer = instructionContainer;
        _converters = converters.ToArray();
        _logger = logger;
    }

    public DataNode.Group ConvertElement(XmlReader xml, XmlNamespaceManager namespaceManager, IDictionary<string, object> variables, IStringNormalizer normalizer, EventStateCache eventStateCache)
    {
        if (xml.MoveToFirstAttribute())
        {
            do
            {
                // Declaration attributes use this namespace; "xmlns:p" maps prefix p, and a bare
                // "xmlns" maps the default (empty) prefix.
                if (xml.NamespaceURI == "http://www.w3.org/2000/xmlns/")
                {
                    namespaceManager.AddNamespace(xml.Prefix == "xmlns" ? xml.LocalName : string.Empty, xml.Value);
                }
            } while (xml.MoveToNextAttribute());

            // Puts the reader back on the element so that the subtree read below starts there.
            xml.MoveToElement();
        }
        
        var ctx = new ConvertContext()
        {
            StringNormalizer = normalizer,
            Data = DataNode.CreateGroup(),
            Xml = xml,
            GlobalNamespaceManager = namespaceManager,
            Variables = variables,
            UnmatchedElementHandler = new RawUnmatchedElementHandler(),
            EventStateCache = eventStateCache
        };
        
        this._instructionContainer.InvokeEnterInstructions(ref ctx);

        while (xml.NodeType != XmlNodeType.Element && xml.Read());

        try
        {
            // ReadSubtree limits the converters to this element, and the context's Xml is swapped
            // so every converter reads from the subtree reader.
            var subtree = xml.ReadSubtree();
            ctx = ctx with { Xml = subtree };

            while (subtree.Read())
            {
                foreach (var converter in _converters)
                {
                    if (converter.Matches(ref ctx))
                    {
                        converter.Apply(ref ctx);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to convert XML - {ex}", ex);
        }

        return ctx.Data.Build();
    }
}
