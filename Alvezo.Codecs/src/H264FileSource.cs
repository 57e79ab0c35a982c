/*
 * Holds a list of frame payloads with key frame flags and steps through them in a loop, exposing
 * the current frame's data and flag. NextFrame advances with wraparound, and the accessors return
 * empty data or false while the index is out of range.
 */
namespace Alvezo.Codecs;

/// <summary>
/// load h264 file to memory and split frames. use IMediaSource interface to read frames from memory
/// </summary>
public class H264FileSource : IMediaSource
{
    private List<(ReadOnlyMemory<byte> data, bool isKeyFrame)> _frames;
    /// <summary>
    /// A value of -1 means no frame is selected yet. LoadAsync sets 0 instead, so after loading,
    /// frame 0 is current before any NextFrame call.
    /// </summary>
    private int _currentFrameIndex = -1;

    public H264FileSource()
    {
        _frames = [];
        _currentFrameIndex = -1;
    }
    public H264FileSource(List<(ReadOnlyMemory<byte> data, bool isKeyFrame)> frames)
    {
        _frames = frames;
        _currentFrameIndex = -1;
    }

    public async Task LoadAsync(string filename)
    {
        _frames = await H26xFileSplitter.ReadToMemoryAsync(filename);
        _currentFrameIndex = 0;
    }

    public bool NextFrame()
    {
        bool started = _currentFrameIndex >= 0;
        // The modulo needs at least one frame. With 3 frames, calls starting from -1 give indices
        // 0, 1, 2, 0 and return true, true, true, false; the false marks the wrap back to the
        // first frame.
        _currentFrameIndex = (_currentFrameIndex + 1) % _frames.Count;
        return _currentFrameIndex != 0 || !started;
    }

    public int TotalFrames => _frames.Count;
    public int CurrentFrameIndex => _currentFrameIndex;
    public bool IsFirstFrame => _currentFrameIndex == 0;
    public bool IsLastFrame => _currentFrameIndex == _frames.Count - 1;
    public bool IsKeyFrame
    {
        get
        {
            if (_currentFrameIndex < 0 || _currentFrameIndex >= _frames.Count)
                return false;
            return _frames[_currentFrameIndex].isKeyFrame;
        }
    }
    public (ReadOnlyMemory<byte> frame, bool isKeyFrame) Frame
    {
        get
        {
            if (_currentFrameIndex < 0 || _currentFrameIndex >= _frames.Count)
                return (ReadOnlyMemory<byte>.Empty, false);
            return _frames[_currentFrameIndex];
        }
    }
    public ReadOnlyMemory<byte> FrameData
    {
        get
        {
            if (_currentFrameIndex < 0 || _currentFrameIndex >= _frames.Count)
                return ReadOnlyMemory<byte>.Empty;
            return _frames[_currentFrameIndex].data;
        }
    }

}
