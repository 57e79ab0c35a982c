/*
 * Collects bits, most significant first, into a byte buffer that grows as needed, and inserts
 * emulation prevention bytes as each byte completes. The public methods write flags, fixed-width
 * fields, big-endian 16- and 32-bit values and Exp-Golomb codes. Align pads the last byte and
 * returns a copy of what was written. State persists across calls, so each instance accumulates
 * one stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Alvezo.Codecs
{
    public class H26xBitWriter
    {
        private byte _currentByte;
        private int _bitPosition = 7;
        /// <summary>
        /// Starts at 512 bytes and is doubled in MsWriteByte.
        /// </summary>
        private byte[] _buffer = new byte[512];
        private int _count = 0;
        private string _inBufferStr = "";
        readonly StringWriter Trace = new StringWriter();
        /// <summary>
        /// Counts consecutive zero bytes written, for emulation prevention.
        /// </summary>
        private int _zeros = 0;

        private void DebugMsg(string msg)
        {
        }

        private void MsWriteByte(byte value)
        {
            // After two zero bytes, any byte from 0 to 3 gets a 03 inserted before it and the zero
            // count restarts, so 00 00 01 is stored as 00 00 03 01.
            if (_zeros == 2 && value <= 3)
            {
                _inBufferStr += "03 ";
                _buffer[_count++] = 3;
                _zeros = 0;
            }

            if (value == 0)
            {
                _zeros++;
            }
            else
            {
                _zeros = 0;
            }

            _buffer[_count++] = value;
            _inBufferStr += value.ToString("X2") + " ";

            // Growing once fewer than two free slots remain leaves room for the next call, which
            // may store both an inserted 03 and the value.
            if (_count > _buffer.Length - 2)
            {
                var temp = new byte[2 * _buffer.Length];
                _buffer.CopyTo(temp, 0);
                _buffer = temp;
            }
        }

        private void PutBits(int bits, int count)
        {
            while (count-- > 0)
            {
                // Bits are taken from the top of the low count bits downward and placed from bit 7
                // downward; once bit 0 is filled, the byte is flushed.
                _currentByte |= (byte)(((bits >> count) & 1) << _bitPosition);
                if (_bitPosition-- == 0)
                { 
                    MsWriteByte(_currentByte);
                    _currentByte = 0;
                    _bitPosition = 7;
                }
            }
        }

        private void PutByte(byte value)
        {
            PutBits(value, 8);
        }

        public void WriteBit(bool bit, [CallerArgumentExpression("bit")] string name = "")
        {
            DebugMsg($"WriteBit({bit}) // {name}");
            PutBits(bit ? 1 : 0, 1);
        }

        public void WriteBits(int bits, int count, [CallerArgumentExpression("bits")] string name = null)
        {
            DebugMsg($"WriteBits({bits},{count}) // {name}");
            PutBits(bits, count);
        }

        public void WriteByte(byte value, [CallerArgumentExpression("value")] string name = "")
        {
            DebugMsg($"WriteByte({value}) // {name}");
            PutByte(value);
        }

        public void WriteUShort(ushort value, [CallerArgumentExpression("value")] string name = "")
        {
            DebugMsg($"WriteShort({value}) // {name}");
            PutByte((byte)(value >> 8));
            PutByte((byte)value);
        }

        public void WriteUint(uint value, [CallerArgumentExpression("value")] string name = "")
        {
            DebugMsg($"WriteInt({value}) // {name}");
            PutByte((byte)((uint)value >> 24));
            PutByte((byte)((uint)value >> 16));
            PutByte((byte)((uint)value >> 8));
            PutByte((byte)value);
        }

        /// <summary>
        /// Writes value + 1 in binary, preceded by one fewer zeros than its bit length. For
        /// example, 6 becomes 7 = 111, giving 00111, which GolombCode decodes back to 6.
        /// </summary>
        public void WriteUe(int value, [CallerArgumentExpression("value")] string name = "")
        {
            value++;
            var count = 0;
            var v2 = value;
            while (((v2 = (v2 >> 1))) != 0)
            {
                count++;
            }

            DebugMsg($"WriteUe({{value}})  -> {count}, {count + 1}");
            PutBits(0, count);
            PutBits(value, count + 1);
        }

        public void WriteSe(int value, [CallerArgumentExpression("value")] string name = "")
        {
            DebugMsg($"WriteSe({value}) // {name}");
            // Maps 1, -1, 2, -2 to 1, 2, 3, 4 and 0 to 0, the inverse of H26xBitstream.se.
            var k = (value <= 0) ? -value * 2 : value * 2 - 1;
            WriteUe(k, name);
        }

        public byte[] Align()
        {
            if (_bitPosition != 7)
            {
                // Pads the partial byte with zeros; on an already aligned stream it adds nothing.
                // The internal buffer is not cleared.
                PutBits(0, _bitPosition + 1);
            }

            return _buffer.Take(_count).ToArray();
        }
    }
}
