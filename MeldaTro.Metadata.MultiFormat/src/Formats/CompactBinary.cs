/*
 * Encodes a tree of DataNode values as a byte stream and parses it back. Each node is one type-tag
 * byte followed by its payload. Groups and lists carry a big-endian Int32 item count and then
 * their children in order, and group keys are zero-terminated UTF-8. Writing walks the tree with a
 * nested visitor that appends bytes straight into an IBufferWriter. Reading mirrors the writer
 * recursively: each ReadNode call returns the bytes it consumed, 0 means failure, and the caller
 * advances its offset by that amount.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Text;
using MeldaTro.Metadata.Visitors;

namespace MeldaTro.Metadata.MultiFormat.Formats
{
    public class CompactBinary : IDataSerializer, IDataDeserializer
    {
        /// <summary>
        /// The first byte of every encoded node; the reader switches on these exact numbers, so
        /// they must stay in step with the writer.
        /// </summary>
        private enum DataType : byte
        {
            Group = 1,
            List = 2,
            Bool = 3,
            Int = 4,
            Float = 5,
            Uuid = 6,
            String = 7,
            DateTime = 8,
        }

        public static readonly CompactBinary Instance = new();

        public void WriteNode(DataNode node, IBufferWriter<byte> target)
        {
            new SerializeVisitor(target).Visit(node);
        }

        /// <summary>
        /// Succeeds only when a node was decoded and it used up every byte, so trailing bytes after
        /// a valid node also make this return false.
        /// </summary>
        public bool TryReadNode(ReadOnlySpan<byte> data, out DataNode? node)
        {
            return this.ReadNode(data, out node) == data.Length && node is not null;
        }

        /// <summary>
        /// Returns the byte count consumed from the start of data, or 0 with a null node for empty
        /// input, an unknown tag, a truncated payload or a negative count.
        /// </summary>
        private int ReadNode(ReadOnlySpan<byte> data, out DataNode? node)
        {
            // Nested groups and lists recurse here, so deeply nested input is rejected instead of
            // exhausting the stack.
            if (data.IsEmpty || !RuntimeHelpers.TryEnsureSufficientExecutionStack())
            {
                node = null;
                return 0;
            }

            switch ((DataType)data[0])
            {
                // The guard requires the tag plus a 4-byte count; shorter input falls through to
                // the failure return at the end.
                case DataType.Group when data.Length >= 5:
                    var itemCount = BinaryPrimitives.ReadInt32BigEndian(data[1..]);
                    if (itemCount >= 0)
                    {
                        var l = 5;
                        // Capacity is capped by the bytes left, so a huge declared count cannot
                        // force a huge allocation: count int.MaxValue with 10 bytes of data
                        // reserves only 5 slots.
                        DataNode.IGroupBuilder group = new DataNode.Group(Math.Min(itemCount, data.Length - 5));
                        for (var i = 0; i < itemCount; i++)
                        {
                            // A size of 0 means the key had no zero terminator before the data ran
                            // out.
                            var size = this.ReadRawString(data[l..], out var key);
                            if (size == 0)
                            {
                                node = null;
                                return 0;
                            }

                            l += size;

                            size = this.ReadNode(data[l..], out var value);
                            if (size == 0)
                            {
                                node = null;
                                return 0;
                            }

                            group.Set(key, value);
                            l += size;
                        }

                        node = group.Build();
                        // l covers the 5 header bytes plus every key and child, so a parent group
                        // or list can step past this whole node.
                        return l;
                    }

                    break;
                case DataType.List when data.Length >= 5:
                    itemCount = BinaryPrimitives.ReadInt32BigEndian(data[1..]);
                    if (itemCount >= 0)
                    {
                        var l = 5;
                        DataNode.IListBuilder list = new DataNode.List(Math.Min(itemCount, data.Length - 5));
                        for (var i = 0; i < itemCount; i++)
                        {
                            var size = this.ReadNode(data[l..], out var value);
                            if (size == 0)
                            {
                                node = null;
                                return 0;
                            }

                            list.Add(value);
                            l += size;
                        }

                        node = list.Build();
                        return l;
                    }

                    break;
                // Any nonzero payload byte reads as true.
                case DataType.Bool when data.Length >= 2:
                    node = new DataNode.Bool(data[1] != 0);
                    return 2;
                case DataType.Int when data.Length >= 5:
                    node = new DataNode.Int(BinaryPrimitives.ReadInt32BigEndian(data[1..]));
                    return 5;
                case DataType.Float when data.Length >= 5:
                    node = new DataNode.Float(BinaryPrimitives.ReadSingleBigEndian(data[1..]));
                    return 5;
                case DataType.Uuid when data.Length >= 17:
                    // Reads the 16 bytes in big-endian order, the same order the writer uses.
                    node = new DataNode.Uuid(new Guid(data[1..17], true));
                    return 17;
                // There is no length guard here because ReadRawString fails on a missing
                // terminator; an empty string [7, 0] gives strSize 1 and returns 2.
                case DataType.String:
                    var strSize = this.ReadRawString(data[1..], out var str);
                    if (strSize > 0)
                    {
                        node = new DataNode.String(str);
                        return 1 + strSize;
                    }

                    break;
                case DataType.DateTime when data.Length >= 9:
                    // ToBinary/FromBinary keep the DateTime kind, and both sides use
                    // BitConverter's platform byte order rather than big-endian.
                    var dt = DateTime.FromBinary(BitConverter.ToInt64(data[1..]));
                    node = new DataNode.DateTime(dt);
                    return 9;
            }

            node = null;
            return 0;
        }

        /// <summary>
        /// Returns the string length plus one for its zero terminator, or 0 if no zero byte exists;
        /// for example, bytes 'a','b',0 give str "ab" and return 3.
        /// </summary>
        private int ReadRawString(ReadOnlySpan<byte> data, out string str)
        {
            var size = 0;
            while (size < data.Length)
            {
                if (data[size] == 0)
                {
                    break;
                }

                size += 1;
            }

            // Reaching the end without a zero byte means the string is unterminated.
            if (size == data.Length)
            {
                str = string.Empty;
                return 0;
            }

            str = size == 0 ? string.Empty : Encoding.UTF8.GetString(data.Slice(0, size));
            return 1 + size;
        }

        /// <summary>
        /// Writes nodes depth-first in the same layout that ReadNode parses, appending directly to
        /// the target.
        /// </summary>
        private class SerializeVisitor : DataVisitor
        {
            private IBufferWriter<byte> _target;

            public SerializeVisitor(IBufferWriter<byte> target)
            {
                this._target = target;
            }

            /// <summary>
            /// Each property is written as its raw key followed by the encoded value, matching the
            /// key-then-ReadNode order on the read side.
            /// </summary>
            public override void VisitGroup(DataNode.Group group)
            {
                var buf = this._target.GetSpan(5);
                buf[0] = (byte)DataType.Group;
                BinaryPrimitives.WriteInt32BigEndian(buf[1..], group.Properties.Count);
                // The header must be committed before the children request their own spans from
                // the writer.
                this._target.Advance(5);

                foreach (var (key, value) in group.Properties)
                {
                    this.WriteRawString(key);
                    this.Visit(value);
                }
            }

            public override void VisitList(DataNode.List list)
            {
                var buf = this._target.GetSpan(5);
                buf[0] = (byte)DataType.List;
                BinaryPrimitives.WriteInt32BigEndian(buf[1..], list.Elements.Count);
                this._target.Advance(5);
                base.VisitList(list);
            }

            public override void VisitBool(DataNode.Bool b)
            {
                var buf = this._target.GetSpan(2);
                buf[0] = (byte)DataType.Bool;
                buf[1] = (byte)(b.Value ? 1 : 0);
                this._target.Advance(2);
            }

            public override void VisitInt(DataNode.Int i)
            {
                var buf = this._target.GetSpan(5);
                buf[0] = (byte)DataType.Int;
                BinaryPrimitives.WriteInt32BigEndian(buf[1..], i.Value);
                this._target.Advance(5);
            }

            public override void VisitFloat(DataNode.Float f)
            {
                var buf = this._target.GetSpan(5);
                buf[0] = (byte)DataType.Float;
                BinaryPrimitives.WriteSingleBigEndian(buf[1..], f.Value);
                this._target.Advance(5);
            }

            public override void VisitUuid(DataNode.Uuid uuid)
            {
                var buf = this._target.GetSpan(17);
                buf[0] = (byte)DataType.Uuid;
                // Writes the 16 bytes big-endian after the tag, as the reader's Guid constructor
                // expects.
                uuid.Value.TryWriteBytes(buf[1..], true, out _);
                this._target.Advance(17);
            }

            public override void VisitString(DataNode.String s)
            {
                var buf = this._target.GetSpan(1);
                buf[0] = (byte)DataType.String;
                this._target.Advance(1);

                this.WriteRawString(s.Value);
            }

            public override void VisitDateTime(DataNode.DateTime d)
            {
                var buf = this._target.GetSpan(9);
                buf[0] = (byte)DataType.DateTime;
                var value = d.Value.ToBinary();
                // Writes the 8-byte value right after the tag; the reader reads it back with the
                // matching BitConverter call.
                BitConverter.TryWriteBytes(buf[1..], value);
                this._target.Advance(9);
            }

            private void WriteRawString(string s)
            {
                // Asks for the worst-case UTF-8 size plus one terminator byte, so GetBytes cannot
                // run out of room; only l + 1 bytes are committed.
                var buf = this._target.GetSpan(Encoding.UTF8.GetMaxByteCount(s.Length) + 1);
                var l = Encoding.UTF8.GetBytes(s, buf);
                buf[l] = 0;
                this._target.Advance(l + 1);
            }
        }
    }
}
