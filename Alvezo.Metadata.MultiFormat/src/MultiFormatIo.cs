/*
 * Puts a one-byte format id in front of every payload and dispatches on it, so data written in any
 * registered format can be read by inspecting that first byte. The plain WriteNode uses
 * CompactBinary, and the overload with formatId picks another format. With
 * DirectMemoryPackWithCompression, the data starts with id 3 followed by that format's own mode
 * byte.
 */
using Alvezo.Metadata.MultiFormat.Formats;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;

namespace Alvezo.Metadata.MultiFormat;

public class MultiFormatIo : IDataSerializer, IDataDeserializer
{
    public static class FormatIds
    {
        /// <summary>
        /// These ids are stored in the data, so existing values must stay fixed.
        /// </summary>
        public const byte CompactBinary = 1;
        public const byte DirectMemoryPackBinary = 2;
        public const byte DirectMemoryPackWithCompression = 3;
    }

    public static readonly MultiFormatIo Instance = new MultiFormatIo();

    private readonly Dictionary<byte, (IDataSerializer, IDataDeserializer)> _serializers = new()
    {
        [FormatIds.CompactBinary] = (CompactBinary.Instance, CompactBinary.Instance),
        [FormatIds.DirectMemoryPackBinary] = (DirectMemoryPackBinary.Instance, DirectMemoryPackBinary.Instance),
        [FormatIds.DirectMemoryPackWithCompression] = (DirectMemoryPackWithCompression.Instance, DirectMemoryPackWithCompression.Instance),
    };

    private const byte DefaultSerializer = FormatIds.CompactBinary;

    public void WriteNode(DataNode node, IBufferWriter<byte> target)
    {
        target.Write([DefaultSerializer]);
        this._serializers[DefaultSerializer].Item1.WriteNode(node, target);
    }

    public bool TryReadNode(ReadOnlySpan<byte> data, [NotNullWhen(true)] out DataNode? node)
    {
        if (data.IsEmpty)
        {
            node = null;
            return false;
        }

        var formatId = data[0];
        if (this._serializers.TryGetValue(formatId, out var x))
        {
            // The id byte is stripped first, so the inner deserializer sees only its own payload.
            return x.Item2.TryReadNode(data[1..], out node);
        }
        else
        {
            node = null;
            return false;
        }
    }

    public (IDataSerializer Serializer, IDataDeserializer Deserializer) GetSerializer(byte formatId)
    {
        if (this._serializers.TryGetValue(formatId, out var serializer))
        {
            return serializer;
        }
        else
        {
            throw new ArgumentException($"Unknown format ID: {formatId}", nameof(formatId));
        }
    }

    public void WriteNode(DataNode node, IBufferWriter<byte> target, byte formatId)
    {
        target.Write([formatId]);
        // An unknown formatId makes the dictionary indexer throw KeyNotFoundException, unlike
        // GetSerializer, which throws ArgumentException.
        this._serializers[formatId].Item1.WriteNode(node, target);
    }
}
