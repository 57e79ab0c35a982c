/*
 * Wraps an encoded tree in a one-byte format id so the reader can pick the decoder that wrote it.
 * Writing emits id 1 and delegates to CompactBinary. Reading looks up the first byte in the
 * registry and passes the remaining bytes to that decoder.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using MeldaTro.Metadata.MultiFormat.Formats;

namespace MeldaTro.Metadata.MultiFormat
{
    public class MultiFormatIo : IDataSerializer, IDataDeserializer
    {
        private const byte DefaultSerializer = 1;

        public static readonly MultiFormatIo Instance = new MultiFormatIo();

        /// <summary>
        /// Maps a format id to its serializer and deserializer pair; id 1 is the only entry.
        /// </summary>
        private readonly Dictionary<byte, (IDataSerializer, IDataDeserializer)> _serializers = new()
        {
            [1] = (CompactBinary.Instance, CompactBinary.Instance),
        };

        public void WriteNode(DataNode node, IBufferWriter<byte> target)
        {
            target.Write(stackalloc byte[] {DefaultSerializer});
            this._serializers[DefaultSerializer].Item1.WriteNode(node, target);
        }

        public bool TryReadNode(ReadOnlySpan<byte> data, out DataNode? node)
        {
            if (data.IsEmpty)
            {
                node = null;
                return false;
            }

            var serializer = data[0];
            // An unknown format id fails without touching the payload.
            if (this._serializers.TryGetValue(serializer, out var s))
            {
                var (_, de) = s;
                return de.TryReadNode(data[1..], out node);
            }

            node = null;
            return false;
        }
    }
}
