/*
 * Bundles what a conversion step needs, namely the XML reader, shared helpers, output builder,
 * variables and event state, so predicates and value converters receive it all as one argument
 * passed by ref.
 */
using System.Xml;
using MeldaTro.Metadata.DataNode;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// As a ref struct it lives only on the stack and cannot be stored in fields or captured by
/// lambdas.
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
