/*
 * Turns one frame group into a list of per-object property records. The constructor reads the
 * frame time and the media channel identifier first. It then builds a TObjectProperties for each
 * group element of the objects list, passing the frame's channel, time and config, and attaches
 * each object's image string.
 */
using Alvezo.Metadata.Constants;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Diagnostics.CodeAnalysis;

namespace Alvezo.Metadata.Utilities;

public class TObjectList
{
    private readonly ILogger _logger;
    private ObjectTrackerConfig _config;
    public List<TObjectProperties> Objects { get { return _objects; } }
    /// <summary>
    /// Boring: the date&amp;time frame was created
    /// </summary>
    public DateTimeOffset FrameTime { get; set; }
    public MediaChannelKey MediaChannel { get; set; }

    List<TObjectProperties> _objects = new List<TObjectProperties>();
    public TObjectList(DataNode.Group frame, ILogger logger, ObjectTrackerConfig? config = null)
    {
        _logger = logger;
        // Without a config, objects are built with ObjectTrackerConfig.DefaultEmpty.
        _config = config ?? ObjectTrackerConfig.DefaultEmpty;
        ReadObjects(frame);
    }


    [MemberNotNull(nameof(MediaChannel))]
    private void ReadObjects(DataNode.Group frame)
    {
        // The empty key stays when the frame lacks the media source group or its global
        // identifier, which keeps the MemberNotNull promise.
        MediaChannel = new MediaChannelKey(string.Empty);
        FrameTime = FrameDataNode.ReadTime(frame, _logger);

        if (frame.TryGet(NodeNames.gcoremediasource.NodeName, out DataNode.Group? mediaSource)
            && mediaSource.TryGet(NodeNames.mcglobalidentifier.NodeName, out DataNode.String? mcGlobalId))
        {
            MediaChannel = new MediaChannelKey(mcGlobalId.Value);
        }
        if (frame.TryGet(NodeNames.objects.NodeName, out DataNode.List? objects))
            foreach (DataNode element in objects.Elements)
            {
                if (element is not DataNode.Group objnode)
                    continue;

                // Copies the frame-level color space into each object group before its properties
                // are built, so object readers can find it there; this writes into the input
                // frame's object nodes.
                if (frame.TryGet(NodeNames.colorSpace.NodeName, out DataNode.String? colorSpace))
                    objnode[NodeNames.colorSpace.NodeName] = colorSpace;

                TObjectProperties props = new TObjectProperties(config: _config, mediaChannel: MediaChannel, objectNode: objnode, logger:_logger,FrameTime);
                props.Image64 = ObjectDataNode.ReadImageString(objnode);
                _objects.Add(props);

            }


    }

   

}
