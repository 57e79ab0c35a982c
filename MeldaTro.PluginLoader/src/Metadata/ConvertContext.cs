/*
 * Bundles what a converter or predicate needs while reading one metadata document: the XML reader,
 * output group builder, variables, namespaces, unmatched-element handler and event-state cache.
 */
using System.Xml;
using static Alvezo.Metadata.DataNode;
using MeldaTro.PluginLoader.Metadata.ConverterEngine;

namespace MeldaTro.PluginLoader.Metadata;

/// <summary>
/// As a ref struct it lives only on the stack and is passed by ref.
/// </summary>
public readonly ref struct ConvertContext
{
    public required XmlReader Xml { get; init; }

    public required IStringNormalizer StringNormalizer { get; init; }

    public required XmlNamespaceManager GlobalNamespaceManager { get; init; }

    public required IGroupBuilder Data { get; init; }
    public required IDictionary<string, object> Variables { get; init; }
    public required IUnmatchedElementHandler UnmatchedElementHandler { get; init; }
    public required EventStateCache EventStateCache { get; init; }
}
