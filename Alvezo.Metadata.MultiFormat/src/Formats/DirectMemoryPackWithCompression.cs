/*
 * Wraps MemoryPack serialization of a DataNode behind a one-byte CompressionMode header. GZip mode
 * compresses the serialized bytes, while None writes them as they are. TryReadNode reads the
 * header, picks the matching path and reports failure instead of throwing. The two-argument
 * WriteNode, used through IDataSerializer, always writes the uncompressed form.
 */
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using MemoryPack;

namespace Alvezo.Metadata.MultiFormat.Formats;

public enum CompressionMode : byte
{
    None = 0,
    GZip = 1,
}

public class DirectMemoryPackWithCompression : IDataSerializer, IDataDeserializer
{
    public static readonly DirectMemoryPackWithCompression Instance = new DirectMemoryPackWithCompression();

    public void WriteNode(DataNode node, IBufferWriter<byte> target, CompressionMode mode)
    {
        // The header goes first so a reader knows how to treat the rest.
        target.Write([(byte)mode]);

        switch (mode)
        {
            case CompressionMode.None:
                MemoryPackSerializer.Serialize(ref target, ref node);
                break;

            case CompressionMode.GZip:
                var ms = new ArrayBufferWriter<byte>();
                MemoryPackSerializer.Serialize(ref ms, ref node);

                using (var zipStream = new MemoryStream())
                {
                    // Disposing the GZipStream flushes the final compressed block, so ToArray must
                    // come after this inner using. leaveOpen keeps the MemoryStream usable past
                    // that point.
                    using (var stream = new GZipStream(zipStream, CompressionLevel.Optimal, leaveOpen: true))
                    {
                        stream.Write(ms.WrittenSpan);
                    }

                    target.Write(zipStream.ToArray());
                }
                
                break;
        }
    }

    public void WriteNode(DataNode node, IBufferWriter<byte> target)
    {
        this.WriteNode(node, target, CompressionMode.None);
    }

    public bool TryReadNode(ReadOnlySpan<byte> data, [NotNullWhen(true)] out DataNode? node)
    {
        if (data.IsEmpty)
        {
            node = null;
            return false;
        }

        var mode = (CompressionMode)data[0];
        var remainder = data[1..];

        try
        {
            switch (mode)
            {
                case CompressionMode.None:
                    node = MemoryPackSerializer.Deserialize<DataNode>(remainder);
                    return node is not null;

                case CompressionMode.GZip:
                    using (var zipStream = new MemoryStream(remainder.ToArray()))
                    {
                        // Fully qualified because this file's own CompressionMode enum shadows the
                        // System.IO.Compression one.
                        using (var decompressionStream = new GZipStream(zipStream, System.IO.Compression.CompressionMode.Decompress))
                        {
                            using (var ms = new MemoryStream())
                            {
                                decompressionStream.CopyTo(ms);
                                node = MemoryPackSerializer.Deserialize<DataNode>(ms.ToArray());
                            }
                        }
                    }

                    return node is not null;

                default:
                    node = null;
                    return false;
            }
        }
        catch
        {
            // Catches corrupt GZip data and MemoryPack failures alike, so the method returns false
            // rather than throwing.
            node = null;
            return false;
        }

    }
}
