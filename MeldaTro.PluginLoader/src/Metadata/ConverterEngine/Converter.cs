/*
 * Converts one XML element from an XmlReader into a built DataNode.Group. It first registers the
 * element's xmlns declarations in the shared namespace manager, builds a root ConvertContext and
 * runs the enter instructions on it. It then reads the element's subtree and hands each element to
 * the first top-level ConverterNode whose Matches returns true. Matching converters may advance
 * the reader themselves. An exception inside the subtree is logged, and whatever data was merged
 * before it is still built and returned.
 */
using Microsoft.Extensions.Logging;
using Alvezo.Metadata;
using MeldaTro.PluginLoader.Metadata.ConverterEngine.Nodes;
using System.Xml;

namespace MeldaTro.PluginLoader.Metadata.ConverterEngine
{
    public class Converter
    {
        /// <summary>
        /// Attributes in this namespace are namespace declarations, not data, under the XML
        /// Namespaces standard.
        /// </summary>
        private static readonly string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

        private readonly InstructionContainer _instructionContainer;
        private readonly ConverterNode[] _converters;
        private readonly ILogger _logger;
        /// <summary>
        /// Created once per Converter and shared by every root context it builds.
        /// </summary>
        private readonly RawUnmatchedElementHandler _cachedUnmatchedElementHandler;

        internal Converter(
            InstructionContainer instructionContainer,
            IEnumerable<ConverterNode> converters,
            ILogger logger)
        {
            _instructionContainer = instructionContainer;
            _converters = converters.ToArray();
            _logger = logger;

            _cachedUnmatchedElementHandler = new RawUnmatchedElementHandler();
        }

        /// <summary>
        /// Builds a new list on each get, depth-first with each parent's keys before its
        /// children's, and keeps duplicates.
        /// </summary>
        public IReadOnlyList<string> KeyedTemplateKeys
        {
            get
            {
                var keys = new List<string>();
                foreach (var converter in _converters)
                {
                    CollectKeyedTemplateKeys(converter, keys);
                }
                return keys;
            }
        }

        private void CollectKeyedTemplateKeys(ConverterNode node, List<string> keys)
        {
            if (node is LookupNode lookupNode)
            {
                var nodeKeys = lookupNode.GetKeys();
                keys.AddRange(nodeKeys);
            }

            foreach (var child in node.ChildConverters)
            {
                CollectKeyedTemplateKeys(child, keys);
            }
        }

        public DataNode.Group ConvertElement(
            XmlReader xml,
            XmlNamespaceManager namespaceManager,
            IDictionary<string, object> variables,
            IStringNormalizer normalizer,
            EventStateCache eventStateCache)
        {
            if (xml.MoveToFirstAttribute())
            {
                do
                {
                    if (xml.NamespaceURI == XmlnsNamespace)
                    {
                        // For xmlns="u" the prefix is empty, so u becomes the default namespace
                        // under the empty string; for xmlns:a="u" the prefix is xmlns and the
                        // local name a is registered.
                        namespaceManager.AddNamespace(xml.Prefix.Length == 0 ? string.Empty : xml.LocalName, xml.Value);
                    }
                }
                while (xml.MoveToNextAttribute());
                // Returns the reader from the attributes to the element node, so the steps below
                // start on the element.
                xml.MoveToElement();
            }

            ConvertContext rootContext = new ConvertContext()
            {
                StringNormalizer = normalizer,
                Data = DataNode.CreateGroup(),
                Xml = xml,
                GlobalNamespaceManager = namespaceManager,
                Variables = variables,
                UnmatchedElementHandler = _cachedUnmatchedElementHandler,
                EventStateCache = eventStateCache
            };

            _instructionContainer.InvokeEnterInstructions(ref rootContext);

            // Skips any non-element nodes before the element; if the reader is already on an
            // element, Read is never called.
            while (xml.NodeType != XmlNodeType.Element && xml.Read())
            {
            }

            using XmlReader subtree = xml.ReadSubtree();
            // From here on, converters see only the subtree reader, so they cannot read past this
            // element; the using disposes it at the end of the method.
            rootContext = rootContext with { Xml = subtree };
            if (!ProcessXmlSubtree(subtree, ref rootContext))
                _logger.LogWarning("Failed to convert XML element");

            return rootContext.Data.Build();
        }

        private bool ProcessXmlSubtree(XmlReader subtree, ref ConvertContext ctx)
        {
            try
            {
                var converters = _converters;
                var len = converters.Length;

                // The first Read on a fresh subtree reader lands on the root element itself, so
                // top-level converters can match it.
                while (subtree.Read())
                {
                    if (subtree.NodeType == XmlNodeType.Element)
                    {
                        for (int i = 0; i < len; i++)
                        {
                            var converter = converters[i];
                            if (converter.Matches(ref ctx))
                            {
                                converter.Apply(ref ctx);
                                // Only the first match in array order is applied, so converter
                                // order sets precedence.
                                break;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Catches any exception from the converters, so the caller sees only false and the
                // warning is logged once here.
                _logger.LogWarning("Failed to convert XML - {ex}", ex);
                return false;
            }
        }
    }
}
