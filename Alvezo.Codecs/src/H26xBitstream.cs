/*
 * Reads bits, most significant first, from a copy of a NAL unit, after the constructors have
 * skipped any start code and the H.264 or H.265 header bytes. GetBits refills a 64-bit buffer one
 * byte at a time, dropping emulation prevention bytes. ue, se and b build Exp-Golomb and flag
 * reads on top of it. When the header type does not match, the buffer stays empty and Valid is
 * false.
 */
namespace Alvezo.Codecs
{
    public class H26xBitstream
    {
        private byte[] _buffer = [];
        private ulong _bitBuffer;
        private int _inBitBuffer;
        private int _zeroCtr;
        private int _ofs;

        public bool Valid => _buffer.Length != 0;


        /// <summary>
        /// Acts only if the span is longer than 4 bytes and starts with zero. It skips the run of
        /// zeros and one following 1 byte, leaving _ofs at the header.
        /// </summary>
        private void SkipPrefix(ReadOnlySpan<byte> s)
        {
            if (s.Length > 4 && s[0] == 0)
            {
                while (_ofs < s.Length && s[_ofs] == 0)
                {
                    _ofs++;
                }
                if (_ofs < s.Length && s[_ofs] == 1)
                {
                    _ofs++;
                }
            }
        }

        public H26xBitstream(ReadOnlySpan<byte> s, H264.NUT expected)
        {
            SkipPrefix(s);
            if (_ofs < s.Length)
            {
                if (H264.AsNUT(s[_ofs++]) == expected)
                {
                    _buffer = s.ToArray();
                    return;
                }
            }

            _ofs = 0;
        }

        /// <summary>
        /// The H.265 header is two bytes, and both are skipped; FIND_ANY accepts any type.
        /// </summary>
        public H26xBitstream(ReadOnlySpan<byte> s, H265.NUT expected)
        {
            SkipPrefix(s);
            if (_ofs + 1 < s.Length)
            {
                var nu = H265.AsNUT(s[_ofs++]);
                if (nu == expected || expected == H265.NUT.FIND_ANY)
                {
                    _buffer = s.ToArray();
                    _ofs++; // skip second byte of 2 byte NUT
                    return;
                }
            }
            _ofs = 0;
        }


        public int GetBits(int nBits)
        {
            // Right-aligns the pending bits. When none are pending, a shift by 64 does nothing in
            // C#, which is why the buffer is zeroed below once it empties.
            _bitBuffer >>= 64 - _inBitBuffer;
            if (nBits > _inBitBuffer)
            {
                while (_inBitBuffer <= 56 && _ofs < _buffer.Length)
                {
                    var b = (int)_buffer[_ofs++];

                    // A 3 after two zero bytes is dropped and the next byte is used instead.
                    if (b == 3 && _zeroCtr == 2)
                    {
                        b = _buffer[_ofs++];
                        _zeroCtr = 0;
                    }
                    _zeroCtr = b == 0 ? ++_zeroCtr : 0;
                    _bitBuffer <<= 8;
                    _bitBuffer += (ulong)b;
                    _inBitBuffer += 8;
                }
            }
            var shift = (_inBitBuffer - nBits);

            var retVal = (int)(_bitBuffer >> shift);
            _inBitBuffer -= nBits;
            _bitBuffer <<= 64 - _inBitBuffer;
            if (_inBitBuffer == 0)
            {
                _bitBuffer = 0;
            }

            return retVal;
        }

        private int GolombCode()
        {
            var max = 128;      // avoid endless spinning on stream error..
            var nZeros = 0;
            var nBit = GetBits(1);
            while (nBit == 0 && max-- > 0)
            {
                nBit = GetBits(1);
                nZeros++;

            }

            // n leading zeros followed by n bits give 2^n - 1 plus those bits. For example, 00111
            // yields 4 + 3 - 1 = 6, and a lone 1 yields 0.
            return (1 << nZeros) + GetBits(nZeros) - 1;
        }

        public void skip(int nBits)
        {
            GetBits(nBits);
        }

        public bool b()
        {
            return GetBits(1) > 0;
        }

        public int u(int nBits)
        {
            return GetBits(nBits);
        }

        public int ue()
        {
            return GolombCode();
        }

        public int se()
        {
            var code = GolombCode() + 1;
            // Odd codes become negative, so ue values 0, 1, 2, 3 map to 0, 1, -1, 2.
            code = ((code & 1) > 0) ? ((-code) / 2) : (code / 2);
            return code;
        }

        public int Remain => ((_buffer.Length - _ofs) * 8) + _inBitBuffer;

    }
}
