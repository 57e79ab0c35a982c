/*
 * Splits a whole H.264 or H.265 stream into frames, each running from one frame start offset to
 * the next, and hands them out through a channel, a callback or a list. The codec is detected from
 * the data and H26x.FrameStartOffsets gives the cut points; the first frame starts at byte 0, so
 * bytes before the first start go with it, and the last frame runs to the end of the data. A
 * callback returning false stops delivery. SplitLargefileAsync does the same on a file read in
 * growing chunks.
 */
using Alvezo.Codecs;
using System.Buffers;
using System.Reflection.Metadata.Ecma335;
using System.Runtime.Intrinsics.Arm;
using System.Threading.Channels;

#pragma warning disable CA1416

namespace Alvezo.Codecs
{
    public class H26xFileSplitter
    {
        public delegate bool OnNewFrameFromFileCB(int fileOfs, int picNo, ReadOnlyMemory<byte> frame);
        public delegate Task<bool> OnNewFrameFromFileAsyncCB(int fileOfs, int picNo, ReadOnlyMemory<byte> frame);
        /// <summary>
        /// Every slice points into the one array read from the file, so readers of the channel keep
        /// the whole file alive. Returns the number of frames written.
        /// </summary>
        public static async Task<int> SplitFile(string filename, Channel<(int, ReadOnlyMemory<byte>)> queue)
        {
            byte[] fileData = File.ReadAllBytes(filename);
            var codec = H26x.TryGetCodec(fileData);
            List<int> frameStartOfs = H26x.FrameStartOffsets(codec, fileData);
            if (frameStartOfs.Count == 0)
                return 0;
            var writer = queue.Writer;
            int pic = 0, lastOfs = 0;
            bool cont = true;
            // Each step emits the range from lastOfs up to frameStartOfs[i]; frameStartOfs[0] is
            // never a cut. E.g. starts 0, 120, 400 in 500 bytes give frames 0-120, 120-400 and
            // 400-500.
            for (int i = 1; i < frameStartOfs.Count && cont; i++)
            {
                int ofs = frameStartOfs[i];
                int size = ofs - lastOfs;
                // WriteAsync waits while a bounded channel is full, so a slow reader holds back
                // the split.
                await writer.WriteAsync((lastOfs, new ReadOnlyMemory<byte>(fileData, lastOfs, size)));
                lastOfs = ofs;
            }
            if (cont)
                await writer.WriteAsync((lastOfs, new ReadOnlyMemory<byte>(fileData, lastOfs, fileData.Length - lastOfs)));
            return frameStartOfs.Count;
        }
        public static int SplitFile(string filename, OnNewFrameFromFileCB onNewFrame)
        {
            byte[] fileData = File.ReadAllBytes(filename);
            H26xCodec codec = H26x.TryGetCodec(fileData);
            List<int> frameStartOfs = H26x.FrameStartOffsets(codec, fileData);
            if (frameStartOfs.Count == 0)
                return 0;
            int picCtr = 0, lastOfs = 0;
            bool help = true;
            for (int i = 1; i < frameStartOfs.Count && help; i++)
            {
                int ofs = frameStartOfs[i];
                int size = ofs - lastOfs;
                // A false return ends the loop and the tail frame is skipped too; picCtr counts
                // every frame handed to the callback, including the one that returned false.
                help = onNewFrame(lastOfs, picCtr++, new Memory<byte>(fileData, lastOfs, size));
                lastOfs = ofs;
            }
            if (help)
                onNewFrame(lastOfs, picCtr++, new Memory<byte>(fileData, lastOfs, fileData.Length - lastOfs));
            return picCtr;
        }
        /// <summary>
        /// Each frame is tagged with the I-frame flag from parsing it in the codec that the file's
        /// first frame shows, as the split detects it.
        /// </summary>
        public static List<(ReadOnlyMemory<byte>, bool)> ReadToMemory(string filename)
        {
            List < (ReadOnlyMemory<byte>, bool) > frames = [];
            var codec = H26xCodec.Unknown;
            SplitFile(filename, (int ofs, int picNo, ReadOnlyMemory<byte> frame) =>
            {
                // The codec is probed only on the first frame and kept in the closure for the
                // rest; the NAL list from TryGetFrameNalOffsets is discarded, only iframe is used.
                if (picNo == 0)
                    codec = H26x.TryGetCodec(frame.Span);
                H26x.TryGetFrameNalOffsets(frame.Span, codec, out NutIndicies nuts, out bool iframe);
                frames.Add((frame, iframe));
                return true;
            });
            return frames;
        }

        public static async Task<List<(ReadOnlyMemory<byte>, bool)>> ReadToMemoryAsync(string filename)
        {
            List<(ReadOnlyMemory<byte>, bool)> frames = [];
            var codec = H26xCodec.Unknown;
            // Same as ReadToMemory, routed through SplitFileAsync; the callback has no real
            // asynchronous work.
            await SplitFileAsync(filename, async (int ofs, int picNo, ReadOnlyMemory<byte> frame) =>
            {
                if (picNo == 0)
                    codec = H26x.TryGetCodec(frame.Span);
                H26x.TryGetFrameNalOffsets(frame.Span, codec, out NutIndicies nuts, out bool iframe);
                frames.Add((frame, iframe));
                await Task.CompletedTask;
                return true;
            });
            return frames;
        }

        public static async Task<int> SplitFileAsync(string filename, OnNewFrameFromFileAsyncCB onNewFrame)
        {
            byte[] fileData = File.ReadAllBytes(filename);
            return await SplitAsync(fileData, onNewFrame);
        }
        public static async Task<int> SplitAsync(ReadOnlyMemory<byte> fileData, OnNewFrameFromFileAsyncCB onNewFrame)
        {
            H26xCodec codec = H26x.TryGetCodec(fileData.Span);
            List<int> frameStartOfs = H26x.FrameStartOffsets(codec, fileData.Span);
            if (frameStartOfs.Count == 0)
                return 0;
            int picCtr = 0, lastOfs = 0;
            bool help = true;
            for (int i = 1; i < frameStartOfs.Count && help; i++)
            {
                int ofs = frameStartOfs[i];
                int size = ofs - lastOfs;
                // Slices are views into fileData, so frames share its storage without copying.
                help = await onNewFrame(lastOfs, picCtr++, fileData.Slice(lastOfs, size));
                lastOfs = ofs;
            }
            if (help)
                await onNewFrame(lastOfs, picCtr++, fileData.Slice(lastOfs, fileData.Length - lastOfs));
            return picCtr;
        }

        public static async Task<int> SplitLargefileAsync(string filename, OnNewFrameFromFileAsyncCB onNewFrame)
        {
            int bytesRead;
            // The working buffer starts at 4 KB and doubles whenever it holds no complete frame,
            // so a frame larger than the buffer is still found.
            int incrSize = 1024 * 4;
            byte[] buffer = new byte[incrSize];
            List<byte> fbuffer = [];
            int picCtr = 0;
            var codec = H26xCodec.Unknown;
            using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                int curPos = 0, fileOfs = 0;
                bool more = true;

                while (more && (bytesRead = await fileStream.ReadAsync(buffer, curPos, buffer.Length - curPos)) > 0)
                {
                    // When a read fills less than the free space, the buffer is cut to the data
                    // read plus six bytes beginning with a 00 00 01 start code, so a start code
                    // follows the last byte read.
                    if (bytesRead != buffer.Length - curPos)
                    {
                        Array.Resize(ref buffer, curPos + bytesRead + 6);
                        int b;
                        buffer[b = curPos + bytesRead] = 0; buffer[b + 1] = 0; buffer[b + 2] = 1;
                        buffer[b + 3] = 1; buffer[b + 4] = 1; buffer[b + 5] = 1;
                    }
                    curPos += bytesRead;
                    if (codec == H26xCodec.Unknown)
                        codec = H26x.TryGetCodec(buffer);
                    // Check if we reach the next possible frame start
                    List<int> frames = H26x.FrameStartOffsets(codec, buffer);
                    if (frames.Count > 1)
                    {
                        // Frames are cut between consecutive offsets as in SplitAsync, starting
                        // from index 0, and fileOfs advances by each size so it stays the file
                        // position of the next frame.
                        int lastOfs = 0;
                        Memory<byte> memBuffer = buffer.AsMemory();
                        for (int i = 1; i < frames.Count && more; i++)
                        {
                            int ofs = frames[i];
                            int size = ofs - lastOfs;
                            // Each slice aliases the working buffer, which is shifted and refilled
                            // right after the loop, so a callback must copy any frame it keeps
                            // past its own call.
                            more = await onNewFrame(fileOfs, picCtr++, memBuffer.Slice(lastOfs, size));
                            lastOfs = ofs;
                            fileOfs += size;
                        }
                        // The bytes from the last frame start onward move to the front and curPos
                        // drops by lastOfs, so the next read appends after the unfinished frame.
                        Buffer.BlockCopy(buffer, lastOfs, buffer, 0, buffer.Length - lastOfs);
                        curPos -= lastOfs;
                    }
                    else
                    {
                        // No second frame start yet: the buffer doubles with its contents kept,
                        // and the next read fills the new free half.
                        byte[] temp = new byte[buffer.Length * 2];
                        Array.Copy(buffer, temp, buffer.Length);
                        buffer = temp;
                    }
                }
                // Unless the callback asked to stop, whatever remains is handed over as a last frame
                // at picCtr, without incrementing the counter.
                if (more && curPos > 0)
                    more = await onNewFrame(fileOfs, picCtr, buffer.AsMemory().Slice(0, curPos));
            }
            return picCtr;
        }
    }
}
