using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading;
using Alvezo.Codecs;
using Alvezo.Metadata;

namespace Alvezo.Metadata.Utilities
{
    /// <summary>
    /// A frame in a singly linked GOP chain; every frame points at its GOP's keyframe through Head,
    /// so any frame can reach the start of its sequence.
    /// </summary>
    public class VideoHistoryFrame
    {
        public VideoHistoryFrame Head;      // Head of the gop, or Head = this for the head frame
        public VideoHistoryFrame Next;
        public DateTimeOffset Timestamp { get; }
        public ReadOnlyMemory<byte> VideoFrame { get; }
        public bool IsKeyFrame { get; }

        public VideoHistoryFrame(DateTimeOffset timestamp, ReadOnlyMemory<byte> videoFrame, bool isKeyFrame, VideoHistoryFrame head = null)
        {
            Timestamp = timestamp;
            VideoFrame = videoFrame;
            IsKeyFrame = isKeyFrame;
            Head = head ?? this; // Fallback for if we ever have a standalone frame
        }

        /// <summary>
        /// Exports this frame's GOP from its head up to and including this frame; gopLen is the
        /// number of frames written, e.g. head plus two P-frames gives 3.
        /// </summary>
        public byte[] ToMp4(out H26xCodec codec, out int gopLen)
        {
            var head = Head;
            // The codec is probed from the keyframe because only the head is known to be a
            // keyframe.
            codec = H26x.TryGetCodec(head.VideoFrame.Span);
            gopLen = 0;
            using var mp4 = new MP4Stream(codec, 1, true);  
            // The loop stops at this frame's successor, so for the newest frame (Next null) it
            // runs to the end of the chain.
            for (var frame = Head; frame != Next; frame = frame.Next)
            {
                mp4.BuildFragment(frame.VideoFrame.Span, frame.Timestamp, 40, "", !frame.IsKeyFrame);
                gopLen++;
            }
            return mp4.AsMemory().ToArray();
        }
    }

    /// <summary>
    /// Writers are serialised by _writeLock; readers take no lock and rely on the immutable list
    /// and on frames being appended to a chain, never changed in place.
    /// </summary>
    public class VideoHistory : IVideoHistory
    {
        private readonly object _writeLock = new ();
        private readonly int _numGopsInHistoryBeforeCurrent;
        /// <summary>
        /// Replaced as a whole on every commit, so a reader holding the old list keeps a consistent
        /// view.
        /// </summary>
        private volatile ImmutableList<VideoHistoryFrame> _gops;
        private VideoHistoryFrame _currentGopHead;
        private VideoHistoryFrame _currentGopTail;
        private byte[] _spsPps = [];
        private H26xCodec _codec;

        public byte[] SPS_PPS => _spsPps;

        public VideoHistory(int numGopsInHistoryBeforeCurrent)
        {
            if (numGopsInHistoryBeforeCurrent <= 0)
            {
                throw new ArgumentException("numGopsInHistoryBeforeCurrent must be greater than 0", nameof(numGopsInHistoryBeforeCurrent));
            }

            _numGopsInHistoryBeforeCurrent = numGopsInHistoryBeforeCurrent;
            _gops = ImmutableList<VideoHistoryFrame>.Empty;
            _currentGopHead = null;
            _currentGopTail = null;
        }

        public void PushParametersSet(byte[] spsPps, H26xCodec codec)
        { 
            _codec = codec;
            _spsPps = spsPps;
        }
         
        /// <summary>
        /// A keyframe closes the current GOP and starts a new one; other frames extend the current
        /// chain.
        /// </summary>
        public void AddFrame(DateTimeOffset timestamp, ReadOnlyMemory<byte> videoFrame, bool isKeyFrame)
        {
            lock (_writeLock)
            {
                if (isKeyFrame)
                {
                    // Commit the current GOP and rotate the immutable list
                    if (_currentGopHead != null)
                    {
                        var updatedGops = _gops.Add(_currentGopHead);
                        // Keeps at most the given number of finished GOPs by dropping the oldest,
                        // e.g. with 3 and a 4th commit the first is removed.
                        if (updatedGops.Count > _numGopsInHistoryBeforeCurrent)
                        {
                            updatedGops = updatedGops.RemoveAt(0);
                        }
                        _gops = updatedGops;
                    }

                    // Start the new GOP chain
                    var newFrame = new VideoHistoryFrame(timestamp, videoFrame, true);
                    _currentGopHead = newFrame;
                    _currentGopTail = newFrame;
                }
                else
                {
                    // If no keyframe yet, ignore P-frames
                    if (_currentGopHead == null)
                    {
                        // P-frames before the first keyframe cannot be decoded on their own, so
                        // they are dropped.
                        return;
                    }

                    var newFrame = new VideoHistoryFrame(timestamp, videoFrame, false, _currentGopHead);
                    // Publishes the link with a volatile write so lock-free readers walking Next
                    // see a fully built frame.
                    Volatile.Write(ref _currentGopTail!.Next, newFrame);
                    _currentGopTail = newFrame;
                }
            }
        }

        /// <summary>
        /// Returns the latest frame at or before the timestamp, or null if every buffered frame is
        /// later.
        /// </summary>
        public VideoHistoryFrame RefGopByTimestamp(DateTimeOffset timestamp)
        {
            // Grab a stable snapshot of the list
            var currentSnapshot = _gops;
            // Read once so the scan uses one GOP even if a keyframe arrives meanwhile.
            var head = _currentGopHead;
            
            // Linear scan over the small GOP cache.

            VideoHistoryFrame closestFrame = null;
            
            var closestDiff = TimeSpan.MaxValue;

            if (head is not null)
            {
                for (var frame = head; frame != null; frame = frame.Next)
                {
                    if (frame.Timestamp <= timestamp)
                    {
                        var diff = timestamp - frame.Timestamp;
                        // Strict less-than keeps the first frame found on ties; the current GOP is
                        // scanned first and so wins.
                        if (diff < closestDiff)
                        {
                            closestDiff = diff;
                            closestFrame = frame;
                        }
                    }
                }
            }
            
            for (var i = currentSnapshot.Count - 1; i >= 0; i--) // search in newest to oldest
            {
                for (var frame = currentSnapshot[i]; frame != null; frame = frame.Next)
                {
                    if (frame.Timestamp <= timestamp)
                    {
                        var diff = timestamp - frame.Timestamp;
                        if (diff < closestDiff)
                        {
                            closestDiff = diff;
                            closestFrame = frame;
                        }
                    }
                }
            }
            return closestFrame;
        }

        /// <summary>
        /// Yields from the keyframe up to last by timestamp; equal timestamps later in the chain
        /// are also yielded.
        /// </summary>
        public IEnumerable<VideoHistoryFrame> Frames(VideoHistoryFrame last)
        {
            var frame = last.Head;
            while(frame != null && frame.Timestamp <= last.Timestamp)
            {
                yield return frame;
                frame = frame.Next; 
            }            
        }

        public IEnumerable<ReadOnlyMemory<byte>> RawFrames(VideoHistoryFrame last)
        {
            var frame = last.Head;
            while(frame != null && frame.Timestamp <= last.Timestamp)
            {
                yield return frame.VideoFrame;
                frame = frame.Next; 
            }            
        }

        /// <summary>
        /// Number of GOPs held in history (excluding the current in-progress GOP).
        /// Will never exceed <see cref="_numGopsInHistoryBeforeCurrent"/>.
        /// </summary>
        public int GopCount => _gops.Count;

        /// <summary>
        /// Number of frames in the current (in-progress) GOP.
        /// </summary>
        public int CurrentGopFrameCount
        {
            get
            {
                var head = _currentGopHead;
                if (head == null) return 0;
                // Walks the live chain, so the count can grow while it is read.
                int count = 0;
                for (var f = head; f != null; f = f.Next) count++;
                return count;
            }
        }

        /// <summary>
        /// The oldest frame in the buffer, or null if empty.
        /// </summary>
        public VideoHistoryFrame OldestFrame
        {
            get
            {
                var gops = _gops;
                // Only a committed GOP head is returned, which is always a keyframe.
                if (gops.Count > 0) return gops[0]; // head of oldest GOP
                return _currentGopHead;
            }
        }

        /// <summary>
        /// The newest frame in the buffer, or null if empty.
        /// </summary>
        public VideoHistoryFrame NewestFrame
        {
            get
            {
                var gops = _gops;
                var head = _currentGopHead;

                // The current GOP is newer than any committed one, so it is checked first.
                if (head is not null)
                {
                    var current = head;
                    while (current.Next != null) current = current.Next;
                    return current;
                }

                if (gops.Count > 0)
                {
                    var lastGopHead = gops[^1];
                    var current = lastGopHead;
                    while (current.Next != null) current = current.Next;
                    return current;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the frame that logically follows the supplied <paramref name="frame"/> within the buffer,
        /// or <c>null</c> if there is no successor (i.e., it is the newest frame).
        /// </summary>
        public VideoHistoryFrame NextFrame(VideoHistoryFrame frame)
        {
            // Within the same GOP – just follow the linked-list pointer.
            if (frame.Next != null)
            {
                return frame.Next;
            }

            // Otherwise the frame is the last in its GOP – we need to cross to the first
            // frame of the *next* GOP, or null if this was the newest overall.
            var gops = _gops;               // immutable-list snapshot
            var current = _currentGopHead;      // current (still-in-progress) GOP

            // Find the GOP that currently contains the supplied frame.
            for (int i = 0; i < gops.Count; i++)
            {
                // GOPs are identified by their head frame, so membership is a reference match on
                // Head.
                if (ReferenceEquals(gops[i], frame.Head))
                {
                    // Return the head of the following GOP
                    if (i + 1 < gops.Count)
                    {
                        return gops[i + 1];
                    }
                    else
                    {
                        // If the following “GOP” is really the current (in-progress) one
                        if (current != null && !ReferenceEquals(current, frame.Head))
                        {
                            return current;            // next frame is the first frame of current GOP
                        }
                        // Otherwise this is the very last frame we have
                        return null;
                    }
                }
            }

            // The frame belongs to the current GOP or was evicted in the meantime:
            // in both cases there is no successor yet.
            return null;
        }
    }
}
