 /*
  * Writes one ISO base media box into a shared Mp4FragmentData: the constructor reserves four
  * bytes for the size and writes the type code, the Write methods append big-endian fields and
  * payloads at the fragment's current offset, and Dispose goes back to fill in the size. Boxes
  * nest by opening a new MP4Box while another is still open; with using blocks the inner box is
  * disposed, and so sized, first. The static helpers read and write big-endian integers in plain
  * spans and return 0, or write nothing, when the value would not fit.
  */
 using System.Text;

namespace Alvezo.Codecs;

public class MP4Box : IDisposable
{
    /// <summary>
    /// Reads eight bytes, most significant first; e.g. bytes 00 00 00 00 00 00 01 02 give 258.
    /// Returns 0 when fewer than eight bytes remain from ofs.
    /// </summary>
    public static long I64(ReadOnlySpan<byte> buffer, int ofs = 0)
    {
        if (ofs + 8 > buffer.Length)
            return 0;
        
        long b = (long)buffer[ofs + 0] << 56;
        b |= (long)buffer[ofs + 1] << 48;
        b |= (long)buffer[ofs + 2] << 40;
        b |= (long)buffer[ofs + 3] << 32;
        b |= (long)buffer[ofs + 4] << 24;
        b |= buffer[ofs + 5] << 16;
        b |= buffer[ofs + 6] << 8;
        b |= buffer[ofs + 7];
        return b;
    }

    public static uint U32(ReadOnlySpan<byte> buffer, int ofs = 0)
    {
        if (ofs + 4 > buffer.Length)
            return 0;
        
        uint b = (uint)buffer[ofs + 0] << 24;
        b |= (uint)buffer[ofs + 1] << 16;
        b |= (uint)buffer[ofs + 2] << 8;
        b |= buffer[ofs + 3];
        return b;
    }
    
    public static int I32(ReadOnlySpan<byte> buffer, int ofs = 0)
    {
        if (ofs + 4 > buffer.Length)
            return 0;
        
        // Big-endian with sign: a first byte of 0xFF yields a negative value.
        int b = buffer[ofs + 0] << 24;
        b |= buffer[ofs + 1] << 16;
        b |= buffer[ofs + 2] << 8;
        b |= buffer[ofs + 3];
        return b;
    }

    public static short I16(ReadOnlySpan<byte> buffer, int ofs = 0)
    {
        if (ofs + 2 > buffer.Length)
            return 0;
        
        short b = (short)(buffer[ofs + 0] << 8);
        b |= buffer[ofs + 1];
        return b;
    }

    public static ushort U16(ReadOnlySpan<byte> buffer, int ofs = 0)
    {
        if (ofs + 2 > buffer.Length)
            return 0;
        
        ushort b = (ushort)(buffer[ofs + 0] << 8);
        b |= buffer[ofs + 1];
        return b;
    }

    
    /// <summary>
    /// Writes only when all four bytes fit; otherwise the buffer is left unchanged and no error is
    /// raised.
    /// </summary>
    public static void W32(Span<byte> buffer, uint value, int ofs = 0)
    {
        if (ofs + 3 < buffer.Length)
        {
            buffer[ofs] = (byte)((value >> 24) & 0xff);
            buffer[ofs + 1] = (byte)((value >> 16) & 0xff);
            buffer[ofs + 2] = (byte)((value >> 8) & 0xff);
            buffer[ofs + 3] = (byte)(value & 0xff);
        }
    }
    
    public static void W64(Span<byte> buffer, long value, int ofs = 0)
    {
        if (ofs + 7 < buffer.Length)
        {
            buffer[ofs] = (byte)((value >> 56) & 0xff);
            buffer[ofs + 1] = (byte)((value >> 48) & 0xff);
            buffer[ofs + 2] = (byte)((value >> 40) & 0xff);
            buffer[ofs + 3] = (byte)((value >> 32) & 0xff);
            buffer[ofs + 4] = (byte)((value >> 24) & 0xff);
            buffer[ofs + 5] = (byte)((value >> 16) & 0xff);
            buffer[ofs + 6] = (byte)((value >> 8) & 0xff);
            buffer[ofs + 7] = (byte)(value & 0xff);
        }
    }

    private Mp4FragmentData _fragment;
    private int _sizeOfs;

    /// <summary>
    /// Remembers where the size slot starts so Dispose can fill it; the slot is skipped here, not
    /// cleared.
    /// </summary>
    public MP4Box(Mp4FragmentData fragment, string fourCC)
    {
        _fragment = fragment;
        _sizeOfs = _fragment.Ofs;
        _fragment.Skip(4);
        Write(fourCC);
    }


    public void Skip(int siz)
    {
        _fragment.Skip(siz);
    }

    public void W32(int value)
    {
        _fragment.Write((byte)(value >> 24 & 0xFF));
        _fragment.Write((byte)(value >> 16 & 0xFF));
        _fragment.Write((byte)(value >> 8 & 0xFF));
        _fragment.Write((byte)(value & 0xFF));
    }
    
    public void W32(uint value)
    {
        _fragment.Write((byte)(value >> 24 & 0xFF));
        _fragment.Write((byte)(value >> 16 & 0xFF));
        _fragment.Write((byte)(value >> 8 & 0xFF));
        _fragment.Write((byte)(value & 0xFF));
    }
    
    public void W8(byte value)
    {
        _fragment.Write((byte)(value & 0xFF));
    }
    
    public void W16(ushort value)
    {
        _fragment.Write((byte)(value >> 8 & 0xFF));
        _fragment.Write((byte)(value & 0xFF));
    }
    
    public void W16(short value)
    {
        _fragment.Write((byte)(value >> 8 & 0xFF));
        _fragment.Write((byte)(value & 0xFF));
    }
    
    public void W64(ulong value)
    {
        _fragment.Write((byte)(value >> 56 & 0xFF));
        _fragment.Write((byte)(value >> 48 & 0xFF));
        _fragment.Write((byte)(value >> 40 & 0xFF));
        _fragment.Write((byte)(value >> 32 & 0xFF));
        _fragment.Write((byte)(value >> 24 & 0xFF));
        _fragment.Write((byte)(value >> 16 & 0xFF));
        _fragment.Write((byte)(value >> 8 & 0xFF));
        _fragment.Write((byte)(value & 0xFF));
    }

    
    /// <summary>
    /// Writes the string's bytes with no length prefix. ASCII encoding turns each non-ASCII
    /// character into '?', and every '?' byte is then written as 0xA9, so "©too" comes out as 0xA9
    /// followed by 't' 'o' 'o'.
    /// </summary>
    public void Write(string fourCC)
    {
        var bytes = Encoding.ASCII.GetBytes(fourCC);
        foreach (var _i in bytes)
        {
            _fragment.Write(_i == 63 ? (byte)169 : _i);
        }
    }
    
    public void Write(int i)
    {
        _fragment.Write(i);
    }
    

    /// <summary>
    /// Length-prefixed: a 32-bit byte count followed by the bytes.
    /// </summary>
    public void Write(List<byte> data)
    {
        W32(data.Count);
        _fragment.Write(data);
    }
    
    /// <summary>
    /// Writes a child box header with a size supplied by the caller, for boxes of fixed length
    /// whose body the caller writes right after.
    /// </summary>
    public void Write(string fourCC, int size)
    {
        W32(size);
        Write(fourCC);
    }

    public void Write(ReadOnlySpan<byte> data)
    {
        W32(data.Length);
        _fragment.Write(data);
    }

    /// <summary>
    /// insert data without size prefix
    /// </summary>
    /// <param name="data"></param>
    public void CopyFrom(ReadOnlySpan<byte> data)
    {
        _fragment.Write(data);
    }

    /// <summary>
    /// The size counts from the size slot to the current offset, header included; e.g. a box opened
    /// at offset 100 with 12 payload bytes ends at 120 and gets size 20. The offset is restored
    /// afterwards so writing continues after the box.
    /// </summary>
    public void Dispose()
    {
        var curOfs = _fragment.Ofs;
        
        int siz = curOfs - _sizeOfs;
        _fragment.Seek(_sizeOfs);
        W32(siz);
        _fragment.Seek(curOfs);
    }
}
