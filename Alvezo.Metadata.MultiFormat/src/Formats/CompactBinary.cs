/*
 * Serializes DataNode trees to, and parses them from, a fixed-width binary layout in which every
 * node starts with a DataType byte. Lists and groups carry a four-byte big-endian child count
 * followed by their children, and strings and property names end with a zero byte. Ints, floats
 * and counts are big-endian via BinaryPrimitives. Date, time-span and buffer-length fields use
 * BitConverter, and so the machine's byte order, on both sides. WriteNode streams through
 * SerializeVisitor, while TryReadNode calls the recursive ReadNode and accepts the result only if
 * every byte is consumed.
 */
using Alvezo.Metadata.Visitors;
using System.Buffers;
using System.Buffers.Binary;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Alvezo.Metadata.MultiFormat.Formats;

public class CompactBinary : IDataSerializer, IDataDeserializer
{
    /// <summary>
    /// The class holds no state, so this one instance serves all callers.
    /// </summary>
    public static readonly CompactBinary Instance = new CompactBinary();

    public void WriteNode(DataNode node, IBufferWriter<byte> target)
    {
        var visitor = new SerializeVisitor(target);
        visitor.Visit(node);
    }

    public bool TryReadNode(ReadOnlySpan<byte> data, [NotNullWhen(true)] out DataNode? node)
    {
        // Trailing bytes make it fail: a valid Bool record 03 01 followed by one extra byte
        // consumes 2 of 3 bytes and is rejected.
        return this.ReadNode(data, out node) == data.Length && node is not null;
    }


    // Returns number of bytes consumed, 0 when unsuccessful
    private int ReadNode(ReadOnlySpan<byte> data, out DataNode? node)
    {
        // An empty span has no type byte to dispatch on, so it fails with 0 consumed.
        if (data.IsEmpty)
        {
            node = null;
            return 0;
        }

        int bytesConsumed;
        // An unknown type byte falls to default. Every case either returns its own size or breaks
        // to the shared failure exit at the end.
        switch ((DataType)(data[0]))
        {
            // Size-prefixed
            case DataType.Group:
                // every property takes at least one byte, so the count cannot exceed the remaining data
                if (data.Length < 5 || BinaryPrimitives.ReadInt32BigEndian(data[1..]) < 0 || BinaryPrimitives.ReadInt32BigEndian(data[1..]) > data.Length - 5)
                {
                    break;
                }

                // The guard above rejects negative counts and counts larger than the bytes after
                // the header. For example, 7 bytes of data leave 2, so a count of 3 fails before
                // anything is sized by numProps.
                var numProps = BinaryPrimitives.ReadInt32BigEndian(data[1..]);
                bytesConsumed = 5; // 1 for type, 4 for size

                DataNode.IGroupBuilder groupBuilder = new DataNode.Group(numProps);

                for (int i = 0; i < numProps; i++)
                {
                    // (null-terminated) name
                    var length = ReadRawString(data[bytesConsumed..], out var name);
                    // A missing name terminator fails the whole read, and a failing child returns
                    // 0 as well, so a partial group is never returned.
                    if (length == 0)
                    {
                        node = null;
                        return 0;
                    }

                    bytesConsumed += length;

                    // value
                    length = this.ReadNode(data[bytesConsumed..], out var child);
                    if (length == 0)
                    {
                        node = null;
                        return 0;
                    }

                    groupBuilder.Set(name, child);
                    // bytesConsumed grows by the name and value lengths, so each next read starts
                    // right after the previous value.
                    bytesConsumed += length;
                }

                node = groupBuilder.Build();
                return bytesConsumed;

            case DataType.List:
                // every element takes at least one byte, so the count cannot exceed the remaining data
                if (data.Length < 5 || BinaryPrimitives.ReadInt32BigEndian(data[1..]) < 0 || BinaryPrimitives.ReadInt32BigEndian(data[1..]) > data.Length - 5)
                {
                    break;
                }

                // The same bounds rule applies as for groups; lists have no names, so each element
                // is one nested ReadNode.
                var numChildren = BinaryPrimitives.ReadInt32BigEndian(data[1..]);
                bytesConsumed = 5;

                DataNode.IListBuilder listBuilder = new DataNode.List(numChildren);

                for (int i = 0; i < numChildren; i++)
                {
                    var length = this.ReadNode(data[bytesConsumed..], out var child);
                    if (length == 0)
                    {
                        node = null;
                        return 0;
                    }

                    listBuilder.Add(child);
                    bytesConsumed += length;
                }

                node = listBuilder.Build();
                return bytesConsumed;

            // Fixed size scalars
            case DataType.Bool:
                if (data.Length < 1 + 1 )
                {
                    break;
                }

                // Any nonzero byte reads as true, though the writer only emits 0 or 1.
                node = new DataNode.Bool(data[1] != 0);
                return 2;

            case DataType.Int:
                if (data.Length < 1 + 4)
                {
                    break;
                }

                // Unlike CodedStreamWriter's variable-length form, ints here are always four
                // big-endian bytes.
                node = new DataNode.Int(BinaryPrimitives.ReadInt32BigEndian(data[1..]));
                return 5;

            case DataType.Float:
                if (data.Length < 1 + 4)
                {
                    break;
                }

                node = new DataNode.Float(BinaryPrimitives.ReadSingleBigEndian(data[1..]));
                return 5;

            case DataType.Uuid:
                // 2 * 8 + 1 is the tag plus the 16 Guid bytes, matching the 17 returned below.
                if (data.Length < 2 * 8 + 1)
                {
                    break;
                }

                node = new DataNode.Uuid(new Guid(data.Slice(1, 16), bigEndian: true));
                return 17;
            
            // Size prefixed or null terminated
            case DataType.String:
                // ReadRawString returns 0 only when no terminator exists, so a positive length
                // includes the terminator. An empty string reads as 1, and the whole record as 2
                // bytes.
                var stringLength = ReadRawString(data[1..], out var strValue);
                if (stringLength > 0)
                {
                    node = new DataNode.String(strValue);
                    return 1 + stringLength;
                }

                break;

            case DataType.DateTime:
                if (data.Length >= (1 + 8))
                {
                    // Read with BitConverter in the machine's byte order, as SerializeVisitor
                    // writes it; FromBinary restores both ticks and Kind.
                    var dtBinary = BitConverter.ToInt64(data[1..]);
                    var dot = DateTime.FromBinary(dtBinary);
                    node = new DataNode.DateTime(dot);
                    return 9;
                }
                break;

            case DataType.DateTimeOffset:
                if (data.Length >= (1 + 8 + 2)) // ticks + offset minutes as short
                {
                    // The first eight bytes are the DateTime's ToBinary value and the next two the
                    // offset in minutes; with the tag that makes the 11 bytes returned.
                    var ticks = BitConverter.ToInt64(data[1..(1+8)]);
                    var offsetMinutes = BitConverter.ToInt16(data[(1 + 8)..]);
                    var dto = new DateTimeOffset(DateTime.FromBinary(ticks), TimeSpan.FromMinutes(offsetMinutes));
                    node = new DataNode.DateTimeOffset(dto);
                    return 1 + 8 + 2;
                }
                break;


            case DataType.TimeSpan:
                if (data.Length >= (1 + 8))
                {
                    // Eight bytes of ticks, in the same byte order the writer used.
                    var timeSpan = TimeSpan.FromTicks(BitConverter.ToInt64(data[1..]));
                    node = new DataNode.TimeSpan(timeSpan);
                    return 1 + 8;
                }

                break;

            case DataType.Buffer:
                if (data.Length >= (1 + 4))
                {
                    // The length is read unsigned and then cast, so a value above int.MaxValue
                    // turns negative (0x80000000 becomes int.MinValue). Such values are rejected,
                    // as are lengths longer than what follows the five-byte header.
                    var bufferLength = (int)BitConverter.ToUInt32(data[1..]);
                    if (bufferLength < 0 || data.Length - 5 < bufferLength)
                    {
                        break;
                    }

                    // ToArray copies the payload, so the node does not refer to the caller's span.
                    var buffer = data.Slice(5, bufferLength).ToArray();
                    node = new DataNode.Buffer(buffer);
                    return 1 + 4 + bufferLength;
                }

                break;

            default: break;
        }

        // failed
        node = null;
        return 0;
    }

    // Reads a null terminated string from the buffer, advancing the buffer
    private int ReadRawString(ReadOnlySpan<byte> data, out string str)
    {
        // Finds the first zero byte; anything after it is left for the caller to parse.
        var iof = data.IndexOf<byte>(0);
        if (iof == -1)
        {
            str = string.Empty;
            return 0;
        }
        else if(iof == 0)
        {
            str = String.Empty;
        }
        else {
            str = Encoding.UTF8.GetString(data.Slice(0, iof));
        }

        // The count includes the terminator: for 61 62 00 the result is 3 with "ab", and for a
        // lone 00 it is 1 with an empty string.
        return 1 + iof;
    }

    /// <summary>
    /// Wire codes run from Group 1 to DateTimeOffset 11 by implicit increment. They differ from
    /// CodedStream.TypeId (Bool is 3 here and 1 there), so the two formats' tags are not
    /// interchangeable. Changing a value breaks reading of data already written.
    /// </summary>
    private enum DataType : byte
    {
        // Size-prefixed
        Group = 1,
        List,

        // Value-only
        Bool,
        Int,
        Float,
        Uuid,

        // Size-prefixed or null-terminated
        String = 7,
        DateTime,
        Buffer,
        TimeSpan,
        DateTimeOffset,
    }

    private class SerializeVisitor : DataVisitor
    {
        private IBufferWriter<byte> _target;

        public SerializeVisitor(IBufferWriter<byte> target)
        {
            this._target = target;
        }

        public override void VisitGroup(DataNode.Group group)
        {
            // The header is the tag plus a four-byte big-endian count, and the pairs written below
            // must match that count for ReadNode to parse them.
            var span = this._target.GetSpan(5);

            span[0] = (byte)DataType.Group;
            BinaryPrimitives.WriteInt32BigEndian(span[1..], group.Properties.Count);

            this._target.Advance(5);

            // The name is a zero-terminated string with no tag, followed by the child's full
            // tagged record, the layout ReadNode's group loop expects.
            foreach (var (name, child) in group.Properties)
            {
                this.WriteRawString(name);
                this.Visit(child);
            }
        }

        public override void VisitList(DataNode.List list)
        {
            var span = this._target.GetSpan(5);

            span[0] = (byte)DataType.List;
            BinaryPrimitives.WriteInt32BigEndian(span[1..], list.Elements.Count);

            this._target.Advance(5);
            // base.VisitList supplies the elements after the five-byte header.
            base.VisitList(list);
        }


        public override void VisitBool(DataNode.Bool b)
        {
            var span = this._target.GetSpan(2);
            span[0] = (byte)DataType.Bool;
            span[1] = (byte)(b.Value ? 1 : 0);
            this._target.Advance(2);
        }

        public override void VisitInt(DataNode.Int i)
        {
            var span = this._target.GetSpan(5);
            span[0] = (byte)DataType.Int;

            BinaryPrimitives.WriteInt32BigEndian(span[1..], i.Value);
            this._target.Advance(5);
        }

        public override void VisitFloat(DataNode.Float f)
        {
            var span = this._target.GetSpan(5);
            span[0] = (byte)DataType.Float;
            BinaryPrimitives.WriteSingleBigEndian(span[1..], f.Value);
            this._target.Advance(5);
        }

        public override void VisitUuid(DataNode.Uuid uuid)
        {
            var span = this._target.GetSpan(17);
            span[0] = (byte)DataType.Uuid;
            // Advance uses a fixed 17, the same size the reader consumes for a Uuid.
            uuid.Value.TryWriteBytes(span[1..], bigEndian: true, out _);

            this._target.Advance(17);
        }

        public override void VisitString(DataNode.String s)
        {
            var span = this._target.GetSpan(1);

            span[0] = (byte)DataType.String;
            this._target.Advance(1);

            // The string tag is committed first, and WriteRawString then requests its own span
            // because it is also used for group names.
            this.WriteRawString(s.Value);
        }

        public override void VisitDateTime(DataNode.DateTime d)
        {
            var span = this._target.GetSpan(1 + 8);
            span[0] = (byte)DataType.DateTime;
            var bin = d.Value.ToBinary();
            // BitConverter writes in the machine's byte order, which is the order the reader's
            // BitConverter.ToInt64 expects.
            BitConverter.TryWriteBytes(span[1..], bin);
            this._target.Advance(9);
        }

        public override void VisitDateTimeOffset(DataNode.DateTimeOffset d)
        {
            var span = this._target.GetSpan(1 + 8 + 2);
            span[0] = (byte)DataType.DateTimeOffset;
            var bin = d.Value.DateTime.ToBinary();
            // The offset in minutes follows the eight-byte ToBinary data as a two-byte value, and
            // Convert.ToInt16 throws if it does not fit.
            var offset = Convert.ToInt16(d.Value.TotalOffsetMinutes);
            BitConverter.TryWriteBytes(span[1..], bin);
            BitConverter.TryWriteBytes(span[(1+8)..], offset);
            this._target.Advance(1 + 8 + 2);
        }

        public override void VisitTimeSpan(DataNode.TimeSpan d)
        {
            var span = this._target.GetSpan(1 + 8);
            span[0] = (byte)DataType.TimeSpan;
            var ticks = d.Value.Ticks;
            System.BitConverter.TryWriteBytes(span[1..], ticks);
            this._target.Advance(9);
        }

        public override void VisitBuffer(DataNode.Buffer b)
        {
            var span = this._target.GetSpan(1);
            span[0] = (byte)DataType.Buffer;
            var length = b.Value.Count;
            // Each Advance is followed by a fresh GetSpan because a span is not used after
            // Advance. For example, a 3-byte buffer comes out as the tag, four length bytes and
            // three data bytes, 8 in total.
            this._target.Advance(1);

            span = this._target.GetSpan(4);
            BitConverter.TryWriteBytes(span, length);
            this._target.Advance(4);

            this.WriteRawBuffer(b.Value, length);
        }

        //
        // helpers
        //
        private void WriteRawString(string s)
        {
            // A null value is written as just the zero terminator, which ReadRawString reads back
            // as an empty string.
            if (s is null)
            {
                s = string.Empty;
            }

            // GetMaxByteCount bounds the UTF-8 size, so the encoded text plus terminator always
            // fits.
            var span = this._target.GetSpan(Encoding.UTF8.GetMaxByteCount(s.Length) + 1);

            var written = Encoding.UTF8.GetBytes(s.AsSpan(), span);
            span[written] = 0;
            this._target.Advance(written + 1);
        }

        private void WriteRawBuffer(ArraySegment<byte> b, int length)
        {
            // length is the segment's Count, so the whole segment is copied and exactly that many
            // bytes are committed.
            var span = this._target.GetSpan(length);
            b.AsSpan().CopyTo(span);
            this._target.Advance(length);
        }
    }
}
