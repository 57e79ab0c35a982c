/*
 * A byte buffer with a write offset that receives all box writing. Bytes are written at _ofs
 * without growing the array, so CheckCapacity or Reset must make room first; the written part is
 * the range from 0 to _ofs. Push and Pop save and restore a single offset, not a stack.
 */
using System.Buffers;

namespace Alvezo.Codecs;

    public class Mp4FragmentData {
        private byte[] _buffer = [];
        private int _ofs = 0;
        private int _savedOfs = 0;
        public ArraySegment<byte> Buffer => new(_buffer, 0, _ofs);

        public Memory<byte> AsMemory() => _buffer.AsMemory()[.._ofs];
        public Span<byte> AsSpan() => _buffer.AsSpan()[.._ofs];
        public int Ofs => _ofs;
        public int Size => _buffer.Length;

        public int Push() => _savedOfs = _ofs;
        public int Pop() => _ofs = _savedOfs;

        public void Write(byte value)
        {
            _buffer[_ofs++] = value;
        }
        
        public void Write(int value)
        {
            _buffer[_ofs++] = (byte)(value>>24);
            _buffer[_ofs++] = (byte)(value>>16);
            _buffer[_ofs++] = (byte)(value>>8);
            _buffer[_ofs++] = (byte)value;
        }

        public void Write(ReadOnlySpan<byte> vals)
        {
            {
                vals.CopyTo(_buffer.AsSpan(_ofs, vals.Length));
                _ofs += vals.Length;
            }
        }
        
        public int ReadI32(int ofs)
        {
            return (_buffer[ofs++] << 24) + (_buffer[ofs++] << 16) + (_buffer[ofs++] << 8) + (_buffer[ofs]);
        }

        public void Write(List<byte> data)
        {
            {
                data.CopyTo(0, _buffer, _ofs, data.Count);
                _ofs += data.Count;
            }
        }

        public void Seek(int ofs)
        {
            _ofs = ofs;
        }

        public void Skip(int diff)
        {
            _ofs += diff;
        }

        /// <summary>
        /// Moves to the start; a larger pooled array, which may be bigger than requested, is rented
        /// only when size exceeds the current one, and earlier bytes are not kept.
        /// </summary>
        public void Reset(int size)
        {
            _ofs = 0;
            if (size > _buffer.Length)
            {
                _buffer = ArrayPool<byte>.Shared.Rent(size);
            }
        }

        public void CheckCapacity(int size, bool append)
        {
            if (append) //calculate available space, grow if necessary
            {
                int availableSpace = _buffer.Length - _ofs;
                if (size > availableSpace)
                {
                    // Example: a 1000-byte buffer at offset 900 asked for 200 bytes has 100 free,
                    // so a 2400-byte array is rented and the 900 written bytes are copied into it.
                    int newCapacity = 2 * (_buffer.Length + size);
                    var resizedArray = ArrayPool<byte>.Shared.Rent(newCapacity);
                    Array.Copy(_buffer, resizedArray, _ofs);
                    _buffer = resizedArray;
                }
                return;
            }

            // Without append the buffer is treated as empty and writing starts again at 0.
            Reset(size);
        }

        public ReadOnlySpan<byte> Get()
        {
            return  _buffer.AsSpan()[.._ofs];
        }
}
