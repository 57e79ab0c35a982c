/*
 * Declares parsing a byte span into a DataNode, where the node may be null when parsing fails.
 */
using System.Diagnostics.CodeAnalysis;

namespace Alvezo.Metadata;

public interface IDataDeserializer
{
    bool TryReadNode(ReadOnlySpan<byte> data, [MaybeNullWhen(false)] out DataNode node);
}
