/*
 * Reads bits most significant first from a byte range of a ReadOnlyMemory, tracking a byte index
 * and a bit index within that byte. Every read goes through ReadBit, which throws once the byte
 * index reaches the clamped end. CanRead lets callers check the remaining bit count before
 * reading.
 */
using System;

namespace Alvezo.Codecs
{
    /// <summary>
    /// Bit reader for parsing bit-packed data
    /// </summary>
    public class BitReader
    {
        private ReadOnlyMemory<byte> data;
        private int byteOffset;
        private int bitOffset;
        private int maxBytes;

        public BitReader(ReadOnlyMemory<byte> data, int offset, int size)
        {
            this.data = data;
            this.byteOffset = offset;
            this.bitOffset = 0;
            // Exclusive end index, clamped to the buffer length when offset + size overshoots it.
            this.maxBytes = Math.Min(offset + size, data.Length);
        }

        public bool ReadBit()
        {
            if (byteOffset >= maxBytes)
                throw new Exception("Read past end of data");

            byte b = data.Span[byteOffset];
            // bitOffset 0 selects bit 7, so bits come out most significant first.
            bool bit = ((b >> (7 - bitOffset)) & 1) != 0;

            bitOffset++;
            if (bitOffset == 8)
            {
                bitOffset = 0;
                byteOffset++;
            }

            return bit;
        }

        public int ReadBits(int count)
        {
            int val = 0;
            for (int i = 0; i < count; i++)
            {
                val = (val << 1) | (ReadBit() ? 1 : 0);
            }
            return val;
        }

        public uint ReadUvlc()
        {
            int leadingZeros = 0;
            while (!ReadBit())
            {
                leadingZeros++;
                if (leadingZeros > 32)
                    throw new Exception("Invalid uvlc encoding");
            }
            if (leadingZeros == 0) return 0;

            // The code is n zeros, a 1, then n more bits; for example, 0 0 1 1 0 gives n = 2 and
            // suffix 2, so the value is 3 + 2 = 5.
            return (1u << leadingZeros) - 1 + (uint)ReadBits(leadingZeros);
        }

        public bool CanRead(int bits)
        {
            int remainingBits = (maxBytes - byteOffset) * 8 - bitOffset;
            return remainingBits >= bits;
        }

    }
}
