using System;
using System.Collections.Generic;
using System.Threading.Channels;
using Alvezo.Codecs;

namespace Alvezo.Metadata.Utilities
{
    /// <summary>
    /// A bounded buffer of recent GOPs plus one in-progress GOP; frame references handed out stay
    /// valid after eviction because chains are immutable once linked.
    /// </summary>
    public interface IVideoHistory
    { 
        void PushParametersSet(byte[] spsPps, H26xCodec codec);

        /// <summary>
        /// A keyframe must arrive first; non-key frames received before any keyframe are discarded.
        /// </summary>
        void AddFrame(DateTimeOffset timestamp, ReadOnlyMemory<byte> videoFrame, bool isKeyFrame);
        
        /// <summary>
        /// Returns the frame at or before the timestamp, not necessarily a GOP head.
        /// </summary>
        VideoHistoryFrame RefGopByTimestamp(DateTimeOffset timestamp);

        /// <summary>
        /// Enumerates all frames of the buffered gop, from the head (keyframe) up to the specified frame.
        /// The enumeration stops at the provided <paramref name="frame"/> frame reference.
        /// </summary>
        IEnumerable<VideoHistoryFrame> Frames(VideoHistoryFrame frame);
        
        /// <summary>
        /// Same range as Frames, yielding only the encoded payloads.
        /// </summary>
        IEnumerable<ReadOnlyMemory<byte>> RawFrames(VideoHistoryFrame last);

        /// <summary>
        /// Returns the frame that chronologically follows the supplied <paramref name="frame"/>,
        /// or <c>null</c> if the supplied frame is the newest one currently held in the buffer.
        /// </summary>
        VideoHistoryFrame NextFrame(VideoHistoryFrame frame);

        /// <summary>
        /// Number of GOPs currently held in history (excluding the in-progress GOP).
        /// </summary>
        int GopCount { get; }

        /// <summary>
        /// Total number of frames in the current (in-progress) GOP.
        /// </summary>
        int CurrentGopFrameCount { get; }

        /// <summary>
        /// The oldest frame transfered across all stored GOPs, or null if empty.
        /// </summary>
        VideoHistoryFrame OldestFrame { get; }

        /// <summary>
        /// The newest frame transfered across all stored GOPs, or null if empty.
        /// </summary>
        VideoHistoryFrame NewestFrame { get; }
        
        /// <summary>
        /// Empty until PushParametersSet is called.
        /// </summary>
        byte[] SPS_PPS { get; }
    }
}
