/*
 * Declares writing a DataNode as bytes into a buffer writer the caller supplies.
 */
using System.Buffers;

namespace Alvezo.Metadata;

public interface IDataSerializer
{
    void WriteNode(DataNode node, IBufferWriter<byte> target);
}
