namespace Alvezo.Codecs
{
    /// <summary>
    /// Source of frames walked in order; NextFrame moves to the next frame and the properties
    /// describe the current one.
    /// </summary>
    public interface IMediaSource
    {
        public bool NextFrame();
        /// <summary>
        /// The flag says whether the current frame is a key frame.
        /// </summary>
        public (ReadOnlyMemory<byte> frame, bool isKeyFrame) Frame { get; }

        public ReadOnlyMemory<byte> FrameData { get; }

        public bool IsKeyFrame { get; }

        public bool IsFirstFrame { get; }

        public bool IsLastFrame { get; }

        public int TotalFrames { get; }

        public int CurrentFrameIndex { get; }
    }
}
