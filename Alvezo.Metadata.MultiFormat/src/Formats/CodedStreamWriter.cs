/*
 * Serializes a DataNode tree into a compact tagged byte stream. Each node starts with a
 * CodedStream.TypeId byte, counts and lengths use CodedStream's variable-length unsigned encoding,
 * and fixed-size values are big-endian. CodedStreamWriter only wraps a private visitor that holds
 * the target buffer writer. Write walks the tree depth-first, so a list or group header (tag plus
 * child count) goes out before its children and the bytes follow tree order. Each visit method
 * asks for a worst-case span and then advances by only the bytes it filled.
 */
using Alvezo.Metadata.Visitors;
using System.Buffers;
using System.Text;

namespace Alvezo.Metadata.MultiFormat.Formats;

public class CodedStreamWriter
{
    /// <summary>
    /// One visitor per writer, reused across Write calls, so every call appends to the same target.
    /// </summary>
    private readonly CodedStreamVisitor _visitor;

    public CodedStreamWriter(IBufferWriter<byte> target)
    {
        this._visitor = new CodedStreamVisitor(target);
    }

    public void Write(DataNode node)
    {
        this._visitor.Visit(node);
    }

    private class CodedStreamVisitor : DataVisitor
    {
        private IBufferWriter<byte> _target;

        public CodedStreamVisitor(IBufferWriter<byte> target)
        {
            this._target = target;
        }

        public override void VisitBool(DataNode.Bool b)
        {
            var span = this._target.GetSpan(2);
            span[0] = (byte)CodedStream.TypeId.Bool;
            span[1] = (byte)(b.Value ? 1 : 0);
            this._target.Advance(2);
        }

        public override void VisitInt(DataNode.Int i)
        {
            // Reserves the tag plus the five-byte worst case. A non-negative value under 128 takes
            // one byte, but a negative value cast to uint keeps all 32 bits and takes five, e.g.
            // -1 becomes 0xFFFFFFFF.
            var span = this._target.GetSpan(1 + CodedStream.MaxVlqUInt32Bytes);
            
            span[0] = (byte)CodedStream.TypeId.Int;

            // Example: 300 is written low seven bits first as 0xAC then 0x02, so count is 2 and
            // Advance(3) follows.
            var count = CodedStream.WriteVlqUInt32BigEndian(span[1..], (uint)i.Value); // we want to keep the sign bit in the final position
            this._target.Advance(1 + count);
        }

        public override void VisitFloat(DataNode.Float f)
        {
            var span = this._target.GetSpan(5);
            span[0] = (byte)CodedStream.TypeId.Float;
            System.Buffers.Binary.BinaryPrimitives.WriteSingleBigEndian(span[1..], f.Value);
            this._target.Advance(5);
        }

        public override void VisitString(DataNode.String s)
        {
            string str;
            // Null and empty values both come out as the tag followed by a lone zero terminator,
            // two bytes in all; no length is written, so the terminator alone marks the end.
            if (s.Value is null || s.Value.Length == 0)
            {
                str = string.Empty;
                // GetMaxByteCount gives the UTF-8 worst case, so the span fits the tag, the
                // encoded text and the terminator.
                var span = this._target.GetSpan(1 + Encoding.UTF8.GetMaxByteCount(str.Length) + 1);
                span[0] = (byte)CodedStream.TypeId.String;
                var n = Encoding.UTF8.GetBytes(str.AsSpan(), span[1..]); // These null bytes should not matter
                span[1 + n] = 0;
                this._target.Advance(1 + n + 1);
            }
            else
            {
                str = s.Value!;
                var span = this._target.GetSpan(1 + Encoding.UTF8.GetMaxByteCount(str.Length) + 1);
                span[0] = (byte)CodedStream.TypeId.String;
                var n = Encoding.UTF8.GetBytes(str.AsSpan(), span[1..]);
                span[1 + n] = 0;
                this._target.Advance(1 + n + 1);
            }
        }

        public override void VisitDateTime(DataNode.DateTime d)
        {
            var span = this._target.GetSpan(1 + 8);
            span[0] = (byte)CodedStream.TypeId.DateTime;
            // ToBinary packs the ticks together with the DateTime's Kind into one Int64, so the
            // kind survives the round trip.
            var binary = d.Value.ToBinary();
            System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(span[1..], binary);
            this._target.Advance(9);
        }

        public override void VisitDateTimeOffset(DataNode.DateTimeOffset d)
        {
            var span = this._target.GetSpan(1 + 8 + 2);
            span[0] = (byte)CodedStream.TypeId.DateTimeOffset;
            // The clock time and the offset are written separately: eight bytes of ToBinary data,
            // then the offset in minutes as a two-byte signed value, eleven bytes in all.
            // Convert.ToInt16 throws if the minutes do not fit a short.
            var binary = d.Value.DateTime.ToBinary();
            var offset = Convert.ToInt16(d.Value.TotalOffsetMinutes);
            System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(span[1..], binary);
            System.Buffers.Binary.BinaryPrimitives.WriteInt16BigEndian(span[9..], offset);
            this._target.Advance(11);
        }

        public override void VisitTimeSpan(DataNode.TimeSpan t)
        {
            var span = this._target.GetSpan(1 + 8);
            span[0] = (byte)CodedStream.TypeId.TimeSpan;
            var ticks = t.Value.Ticks;
            System.Buffers.Binary.BinaryPrimitives.WriteInt64BigEndian(span[1..], ticks);
            this._target.Advance(9);
        }

        public override void VisitUuid(DataNode.Uuid uuid)
        {
            var span = this._target.GetSpan(1 + 16);
            span[0] = (byte)CodedStream.TypeId.Uuid;
            // The reserved 17 bytes always leave room for the 16 Guid bytes, and the reported
            // written count drives Advance.
            if (!uuid.Value.TryWriteBytes(span[1..], bigEndian: true, out int written))
            {
                throw new InvalidOperationException("could not write uuid");
            }
            this._target.Advance(1 + written);
        }

        public override void VisitBuffer(DataNode.Buffer b)
        {
            var span = this._target.GetSpan(1 + CodedStream.MaxVlqUInt32Bytes + b.Value.Count);
            span[0] = (byte)CodedStream.TypeId.Buffer;

            // Layout is tag, VLQ length, raw bytes; e.g. a 3-byte segment yields the tag, 0x03 and
            // the three bytes, then Advance(5).
            var count = CodedStream.WriteVlqUInt32BigEndian(span[1..], (uint)b.Value.Count);
            b.Value.AsSpan().CopyTo(span[(1 + count)..]);

            this._target.Advance(1 + count + b.Value.Count);
        }
        public override void VisitList(DataNode.List list)
        {
            // Only the tag and element count are written here; base.VisitList then supplies the
            // elements, so they follow the count directly.
            var span = this._target.GetSpan(1 + CodedStream.MaxVlqUInt32Bytes);

            span[0] = (byte)CodedStream.TypeId.List;
            var count = CodedStream.WriteVlqUInt32BigEndian(span[1..], (uint)list.Elements.Count);

            this._target.Advance(1 + count);
            base.VisitList(list);
        }

        public override void VisitGroup(DataNode.Group group)
        {
            var span = this._target.GetSpan(1 + CodedStream.MaxVlqUInt32Bytes);
            
            span[0] = (byte)CodedStream.TypeId.Group;
            var count = CodedStream.WriteVlqUInt32BigEndian(span[1..], (uint)group.Properties.Count);
            
            this._target.Advance(1 + count);

            // Each property is its UTF-8 name with a zero terminator and no tag, followed
            // immediately by the tagged child value. The count written above is the only record of
            // how many pairs follow.
            foreach (var (name, child) in group.Properties)
            {
                WriteStringWithoutType(name);
                this.Visit(child);
            }
        }

        /// <summary>
        /// Writes only the UTF-8 bytes and a zero terminator, without a type tag, for property
        /// names inside a group.
        /// </summary>
        private void WriteStringWithoutType(string s)
        {
            var span = this._target.GetSpan(Encoding.UTF8.GetMaxByteCount(s.Length) + 1);
            var length = Encoding.UTF8.GetBytes(s.AsSpan(), span);
            span[length] = 0;
            this._target.Advance(length + 1);
        }
    }
}
