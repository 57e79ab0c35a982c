namespace Alvezo.Streaming.Util;

/// <summary>
/// Holds the unread bytes at _buffer[_position.._position+_length]. The buffer doubles on demand up
/// to _maxBufferSize, for example 4096, 8192, 16384, then capped at 20000 when the maximum is
/// 20000.
/// </summary>
public class DynamicBufferedStreamReader
{
    private Stream _stream;
    private int _maxBufferSize;

    public DynamicBufferedStreamReader(Stream stream, int initialBufferSize, int maxBufferSize)
    {
        _stream = stream;
        _maxBufferSize = maxBufferSize;
        _buffer = new byte[initialBufferSize];
    }
    
    public ArraySegment<byte> Buffer => new(_buffer, _position, _length);
    private byte[] _buffer;
    private int _position;
    private int _length;

    /// <summary>
    /// Does one read of any size; it can return fewer bytes than minBufferSize. False means the
    /// stream ended.
    /// </summary>
    public Task<bool> ReadAsync(int minBufferSize, CancellationToken cancel)
    {
        GrowIfNecessary(minBufferSize);
        
        return ReadInternalAsync(cancel);
    }

    private async Task<bool> ReadInternalAsync(CancellationToken cancel)
    {
        var writePosition = _position + _length;
        var n = await _stream.ReadAsync(new ArraySegment<byte>(_buffer, writePosition, _buffer.Length - writePosition), cancel);

        if (n == 0)
        {
            return false;
        }

        _length += n;

        return true;
    }

    /// <summary>
    /// Keeps reading until at least minBytes are buffered. False means the stream ended or
    /// cancellation was requested before that.
    /// </summary>
    public ValueTask<bool> FillBufferAsync(int minBytes, CancellationToken cancel)
    {
        if (_length >= minBytes)
        {
            return new ValueTask<bool>(true);
        }

        return new ValueTask<bool>(FillBufferAsyncInternal(minBytes, cancel));
    }

    private async Task<bool> FillBufferAsyncInternal(int minBytes, CancellationToken cancel)
    {
        while (_length < minBytes)
        {
            // Space is made before every read, so the free tail is never empty when a read is
            // issued.
            ShiftOrGrow(minBytes - _length);
            
            if (cancel.IsCancellationRequested || !await ReadInternalAsync(cancel))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Consumes bytes from the front; the space freed is reclaimed later by Shift.
    /// </summary>
    public void Advance(int count)
    {
        if (count > _length)
        {
            throw new ArgumentOutOfRangeException(nameof(count), "cannot advance beyond the buffer length");
        }

        _position += count;
        _length -= count;
    }

    bool DoesFit(int expectedReadCount)
    {
        // leave 1 byte extra free space to prevent the edge case where a read returns 0 because the buffer is full
        return _position + _length + expectedReadCount < _buffer.Length;
    }
    
    void ShiftOrGrow(int expectedReadCount)
    {
        if (DoesFit(expectedReadCount))
        {
            // no need to shift or grow, there is enough space in the buffer
            return;
        }

        // If the data already starts at offset 0, shifting frees nothing, so the buffer must grow
        // instead.
        if (_position == 0)
        {
            // there is no free space behind the start of the data loaded in the buffer, so grow the buffer
            GrowImmediate();
            return;
        }
        
        // shift the data to the left to free up space to read before growing the buffer
        Shift();
    }

    void GrowIfNecessary(int expectedReadCount)
    {
        if (DoesFit(expectedReadCount))
        {
            // no need to grow, there is enough space in the buffer
            return;
        }

        if (_buffer.Length == _maxBufferSize && _position != 0)
        {
            Shift();
            return;
        }

        GrowImmediate();
    }

    void GrowImmediate()
    {
        // Throws once the buffer is at its cap, so a frame larger than _maxBufferSize ends the
        // read instead of growing without bound.
        if (_buffer.Length == _maxBufferSize)
        {
            throw new OutOfMemoryException($"tried to grow buffer beyond max size of {_maxBufferSize}");
        }
        
        // grow the buffer
        var newSize =_buffer.Length * 2;
        if (newSize > _maxBufferSize)
        {
            // limit the growth to the max buffer size
            newSize = _maxBufferSize;
        }
        
        var newBuffer = new byte[newSize];
        // Only the unread bytes are copied, to offset 0, so the grow also acts as a shift.
        System.Buffer.BlockCopy(_buffer, _position, newBuffer, 0, _length);
        _position = 0;
        _buffer = newBuffer;
    }

    public void Shift()
    {
        if (_length <= 0 || _position == 0)
        {
            _position = 0;
            return;
        }
        System.Buffer.BlockCopy(_buffer, _position, _buffer, 0, _length);
        _position = 0;
    }

    /// <summary>
    /// start and count are relative to the unread data, not to the backing array.
    /// </summary>
    public ArraySegment<byte> Slice(int start, int count)
    {
        if (start + count > _length)
        {
            throw new ArgumentOutOfRangeException(nameof(count), "cannot slice beyond the buffer length");
        }

        return new ArraySegment<byte>(_buffer, _position + start, count);
    }
    
    public ArraySegment<byte> this[Range range]
    {
        get
        {
            // Offsets resolve against the unread length, so for example [^4..] gives the last 4
            // buffered bytes.
            var start = range.Start.GetOffset(_length);
            var end = range.End.GetOffset(_length);

            return new ArraySegment<byte>(_buffer, _position + start, end - start);
        }
    }
}
