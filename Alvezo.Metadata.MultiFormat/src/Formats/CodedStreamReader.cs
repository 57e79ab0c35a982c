/*
 * decodes a tagged byte stream into DataNode values. each value starts with one CodedStream.TypeId
 * byte, and TryRead switches on it, decodes that type's payload and returns the unread tail as
 * remainder, so callers can read values back to back. lists and groups read a VLQ count and then
 * call TryRead once per child, passing remainder from one child to the next. groups also read a
 * zero-terminated UTF-8 name before each child. input that is too short or has an unknown tag
 * gives false with node null.
 */
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Alvezo.Metadata.MultiFormat.Formats;

/// <summary>
/// holds no fields, so one instance can be reused for any number of reads.
/// </summary>
public class CodedStreamReader
{
    /// <summary>
    /// scans for the first zero byte. the bytes before it become the string and the zero itself is
    /// skipped. for example 61 62 00 gives "ab" with remainder after the 00, and a lone 00 gives an
    /// empty string. with no zero byte it returns false and leaves remainder as data.
    /// </summary>
    private bool TryReadStringWithoutType(ReadOnlySpan<byte> data, [NotNullWhen(true)] out string? str, out ReadOnlySpan<byte> remainder)
    {
        var terminator = data.IndexOf<byte>(0);
        if (terminator < 0)
        {
            str = null;
            remainder = data;
            return false;
        }

        str = Encoding.UTF8.GetString(data[..terminator]);
        remainder = data[(terminator + 1)..];
        return true;
    }

    public bool TryRead(ReadOnlySpan<byte> data, [NotNullWhen(true)] out DataNode? node, out ReadOnlySpan<byte> remainder)
    {
        // an empty span has no tag byte to switch on.
        if (data.Length == 0)
        {
            node = null;
            remainder = data;
            return false;
        }

        switch ((CodedStream.TypeId)data[0])
        {
            case CodedStream.TypeId.Bool:
                if (data.Length < 1 + 1)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                // any nonzero payload byte counts as true. tag plus one byte means 2 bytes are
                // consumed.
                node = new DataNode.Bool(data[1] != 0);
                remainder = data[2..];
                return true;

            case CodedStream.TypeId.Int:
                // the VLQ keeps its low 7 bits first. 02 96 01 reads as 0x16 | (1 << 7) = 150,
                // read = 2, and remainder starts at data[3..].
                var intValue = CodedStream.ReadVlqUInt32BigEndian(data[1..], out int read);
                if (read == 0)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                node = new DataNode.Int((int)intValue);
                remainder = data[(1 + read)..];
                return true;

            case CodedStream.TypeId.Float:
                if (data.Length < 1 + 4)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                // a 4-byte big-endian float follows the tag, so 5 bytes are consumed in all.
                node = new DataNode.Float(BinaryPrimitives.ReadSingleBigEndian(data[1..]));
                remainder = data[5..];
                return true;

            case CodedStream.TypeId.String:
                // same scan as TryReadStringWithoutType, but the index is relative to data[1..],
                // hence the extra 1 for the tag when slicing.
                var terminator = data[1..].IndexOf<byte>(0);
                if (terminator < 0)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                var str = Encoding.UTF8.GetString(data.Slice(1, terminator));
                node = new DataNode.String(str);
                remainder = data[(1 + terminator + 1)..];
                return true;

            case CodedStream.TypeId.Buffer:
                {
                    var length = CodedStream.ReadVlqUInt32BigEndian(data[1..], out int consumed);
                    // length is a uint, so the int + uint sum is worked out as a long and a huge
                    // declared length fails here instead of wrapping.
                    if (consumed == 0 || data.Length < 1 + consumed + length)
                    {
                        node = null;
                        remainder = data;
                        return false;
                    }

                    node = new DataNode.Buffer(data.Slice(start: 1 + consumed, length: (int)length).ToArray());
                    remainder = data[(1 + consumed + (int)length)..];
                    return true;
                }

            case CodedStream.TypeId.DateTime:
                // tag plus an 8-byte big-endian value in DateTime.ToBinary form, which also
                // carries the DateTimeKind.
                if (data.Length < 9)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                var binary = BinaryPrimitives.ReadInt64BigEndian(data[1..]);
                node = new DataNode.DateTime(System.DateTime.FromBinary(binary));
                remainder = data[9..];
                return true;

            case CodedStream.TypeId.DateTimeOffset:
                // layout is tag, 8-byte binary DateTime, then a 2-byte signed offset in minutes,
                // so 00 78 means +120 minutes, i.e. +2 hours.
                if (data.Length < 11)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                var binaryDateTime = BinaryPrimitives.ReadInt64BigEndian(data[1..]);
                var offset = BinaryPrimitives.ReadInt16BigEndian(data[9..]);
                node = new DataNode.DateTimeOffset(new System.DateTimeOffset(System.DateTime.FromBinary(binaryDateTime),System.TimeSpan.FromMinutes((long)offset)));
                remainder = data[11..];
                return true;

            case CodedStream.TypeId.TimeSpan:
                if (data.Length < 9)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                // 8 bytes of raw ticks, 100 ns each.
                var ticks = BinaryPrimitives.ReadInt64BigEndian(data[1..]);
                node = new DataNode.TimeSpan(System.TimeSpan.FromTicks(ticks));
                remainder = data[9..];
                return true;

            case CodedStream.TypeId.Uuid:
                if (data.Length < 16 + 1)
                {
                    node = null;
                    remainder = data;
                    return false;
                }
                // the 16 bytes are read in big-endian field order, not the little-endian order
                // Guid uses in memory.
                var guid = new Guid(data.Slice(1, 16), bigEndian: true);
                node = new DataNode.Uuid(guid);
                remainder = data[17..];
                return true;

            case CodedStream.TypeId.List:
                var builder = DataNode.CreateList();

                // a count of 0 is valid and gives an empty list that ends right after the count
                // bytes.
                var numElements = CodedStream.ReadVlqUInt32BigEndian(data[1..], out int bytesConsumed);
                if (bytesConsumed == 0)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                remainder = data[(1 + bytesConsumed)..];
                for (int i = 0; i < numElements; i++)
                {
                    // remainder advances past each child. if a child fails, remainder is left at
                    // that child's start, not at data.
                    if (!this.TryRead(remainder, out var child, out remainder))
                    {
                        node = null;
                        return false;
                    }

                    builder.Add(child);
                }

                node = builder.Build();
                return true;

            case CodedStream.TypeId.Group:
                var groupBuilder = DataNode.CreateGroup();

                var numProps = CodedStream.ReadVlqUInt32BigEndian(data[1..], out bytesConsumed);
                if (bytesConsumed == 0)
                {
                    node = null;
                    remainder = data;
                    return false;
                }

                remainder = data[(1 + bytesConsumed)..];
                for (int i = 0; i < numProps; i++)
                {
                    // property names carry no tag byte, only the zero-terminated text.
                    if (!TryReadStringWithoutType(remainder, out var name, out remainder))
                    {
                        node = null;
                        return false;
                    }

                    if (!this.TryRead(remainder, out var child, out remainder))
                    {
                        node = null;
                        return false;
                    }

                    groupBuilder.Set(name, child);
                }

                node = groupBuilder.Build();
                return true;

            default:
                // tag 0 and any byte above 11 land here.
                node = null;
                remainder = data;
                return false;
        }
    }
}
