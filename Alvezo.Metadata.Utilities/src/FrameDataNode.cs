/*
 * Reads single values out of a frame's DataNode tree: the capture time, the best-shot image
 * buffers per track and the number of objects. Each reader looks nodes up by their NodeNames
 * names. When a node is absent or has another type, it returns a default value, an empty list or
 * zero instead of throwing, so callers must read those results as "not present".
 */
namespace Alvezo.Metadata.Utilities;

using Microsoft.Extensions.Logging;
using NodeNames = Metadata.Constants.NodeNames;

public static class FrameDataNode
{
    // Read time from frame
    public static DateTimeOffset ReadTime(DataNode.Group frame, ILogger? logger = null)
    {
        // An empty frame yields default(DateTimeOffset). A missing time group or local entry
        // returns the same value, so callers compare with default to detect "no time".
        if (frame.Properties.Count == 0)
        {
            logger?.LogTrace($"🔴 ReadTime: Frame has 0 properties!");
            return default;
        }

        if (frame.TryGet<DataNode.Group>(NodeNames.time.NodeName, out var timeGroup))
        {
            logger?.LogTrace($"🔴 ReadTime: Found time group");

            // The time comes from the local entry inside the time group; an entry of another node
            // type fails TryGet and falls through to the default return.
            if (timeGroup.TryGet<DataNode.DateTimeOffset>(NodeNames.local.NodeName, out var utcTime))
            {
                logger?.LogTrace("🟢 ReadTime: Successfully read DateTimeOffset: {Value} (Ticks={Ticks})", utcTime.Value, utcTime.Value.Ticks);
                return utcTime.Value;
            }
            else
            {
                logger?.LogTrace("🔴 ReadTime: Could not find DataNode.DateTimeOffset in time group. Properties: {Properties}", string.Join(", ", timeGroup.Properties.Keys));
            }
        }
        else
        {
            logger?.LogTrace($"🔴 ReadTime: No time group found in frame");
        }

        return default;
    }

    // Read best shot images from frame
    public record BestShotInfo(
        String TrackId,
        ArraySegment<Byte> ImageBuffer);

    public static List<BestShotInfo> ReadBestShotImageBuffers(DataNode.Group frame)
    {
        var bestShotImageBuffers = new List<BestShotInfo>();

        if (frame.TryGet<DataNode.List>(NodeNames.trackimages.NodeName, out var objects))
        {
            foreach (var entry in objects.Elements)
            {
                // Entries that are not groups, or that lack a string trackimagetype, are skipped;
                // only those whose type equals the bestshot node name are collected.
                if (entry is DataNode.Group object_entry && object_entry.TryGet<DataNode.String>(NodeNames.trackimagetype.NodeName, out var trackImageType))
                {
                    if (trackImageType.Value == NodeNames.bestshot.NodeName)
                    {
                        // A matching entry is added even without a track id (kept as an empty
                        // string) or an image (a default segment with Count 0), so consumers must
                        // check both fields.
                        string track_id = string.Empty;

                        if (object_entry.TryGet<DataNode.String>(NodeNames.trackid.NodeName, out var nodeTrackId))
                        {
                            track_id = nodeTrackId.Value;
                        }

                        var imgbufferseg = new ArraySegment<byte>(); // default

                        if (object_entry.TryGet<DataNode.Buffer>(NodeNames.image.NodeName, out var nodeBestShotImage))
                        {
                            imgbufferseg = nodeBestShotImage.Value;
                        }

                        bestShotImageBuffers.Add(new BestShotInfo(track_id, imgbufferseg));
                    }
                }
            }
        }

        return bestShotImageBuffers;
    }

    // Get object count from frame
    public static int GetObjectCount(DataNode.Group frame)
    {
        int objectCount = 0;

        if (frame.TryGet<DataNode.List>(NodeNames.objects.NodeName, out var tobjectList))
        {
            // Counts every element of the objects list without looking at its type; a frame
            // without that list reports 0.
            objectCount = tobjectList.Elements.Count;
        }

        return objectCount;
    }
}
