/*
 * Hands a DataNode tree straight to MemoryPack, which writes into the caller's buffer writer with
 * no header of its own.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using MemoryPack;

namespace Alvezo.Metadata.MultiFormat.Formats;

public class DirectMemoryPackBinary : IDataSerializer, IDataDeserializer
{
    public static readonly DirectMemoryPackBinary Instance = new DirectMemoryPackBinary();

    public void WriteNode(DataNode node, IBufferWriter<byte> target)
    {
        MemoryPackSerializer.Serialize(ref target, ref node);
    }

    public bool TryReadNode(ReadOnlySpan<byte> data, [NotNullWhen(true)] out DataNode? node)
    {
        // Any exception from malformed input becomes a false result with a null node.
        try
        {
            node = MemoryPackSerializer.Deserialize<DataNode>(data);
            return node is not null;
        }
        catch
        {
            node = null;
            return false;
        }
    }
}
