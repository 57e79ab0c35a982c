/*
 * Enriches each plugin metadata message with media channel data and passes it on. The payload is
 * parsed into a node tree. If its root is a group with a source group, the source's video uuid is
 * looked up in the module-to-media-channel map. The match stamps a channel id and, when a positive
 * global id exists, global number and identifier properties. The enriched group is then written as
 * a frame to the metadata stream writer and also offered to the forward channel. A payload that
 * does not parse to a group returns an info with an empty mcId and no frame.
 */
using Alvezo.Metadata;
using Alvezo.Metadata.Constants;
using PluginLoader;
using MeldaTro.Gateway.Api.Service;
using MeldaTro.Gateway.Service;
using System.Threading.Channels;
using DataNodeGroup = Alvezo.Metadata.DataNode.Group;

namespace MeldaTro.Gateway.Metadata;

public class PluginMessageHandler : IPluginMessageHandler
{
  private IModuleToMediaChannelMap _moduleToMediaChannel;
  private ChannelWriter<Publish.ForwardMetadataItem> _forwardWriter;
  private readonly Infrastructure.Shared.IMessagePublisher _metadataEvents;
  private readonly Infrastructure.Shared.IMessagePublisher _metadataAnalytics;
  private readonly MeldaTro.Metadata.IMetadataStreamWriter _writer;

  public PluginMessageHandler(
      Infrastructure.Shared.IMessageBus messageBus,
      MeldaTro.Metadata.IMetadataSink metadataSink,
      IModuleToMediaChannelMap moduleToMediaChannel,
      ChannelWriter<Publish.ForwardMetadataItem> forwardWriter
  )
  {
    _moduleToMediaChannel = moduleToMediaChannel;
    _forwardWriter = forwardWriter;

    _metadataEvents = messageBus.CreatePublisher("metadata/events");
    _metadataAnalytics = messageBus.CreatePublisher("metadata/analytics");
    _writer = metadataSink.CreateWriter();
  }


  public async Task<MetaDataInfo> HandlePluginMessageAsync(PluginMessage pluginMessage)
  {
    MetaDataInfo metaDataInfo = new MetaDataInfo();
    metaDataInfo.mcId = Guid.Empty;

    DataNode node = null;
    if (Alvezo.Metadata.MultiFormat.MultiFormatIo.Instance.TryReadNode(pluginMessage.Data.Span, out node) &&
        node is DataNodeGroup group
    )
    {
      if (group.Properties.TryGetValue("source", out var _source) &&
          (_source as DataNodeGroup) is { } source)
      {
        // These are the defaults when there is no video uuid or no mapping: channel is then
        // written as Guid.Empty and the global-id block is skipped.
        Guid channelId = Guid.Empty;
        int globalId = 0;

        DataNode s1 = null;
        if (source.TryGetValue("video", out s1) &&
            (s1 as DataNode.Uuid) is { } videoNode &&
            videoNode.Value != Guid.Empty)
        {
          metaDataInfo.mcId = videoNode.Value;
          if (_moduleToMediaChannel.TryGet(videoNode.Value, out var mapping))
          {
            channelId = mapping.MediaChannelId;
            globalId = mapping.GlobalId;
          }
        }

        ((DataNode.IGroupBuilder)source).Set("channel", channelId);

        // Only positive global ids get the media source block. For example, globalId 7 sets the
        // global number to 7 and the identifier to "v1_7". The media source group is created first
        // if it is absent or not a group.
        if (globalId > 0)
        {
          if (!group.Properties.TryGetValue(NodeNames.gcoremediasource.NodeName, out var _selroLixMediaSource) ||
              (_selroLixMediaSource as DataNodeGroup) is not { } selroLixMediaSource)
          {
            selroLixMediaSource = new DataNodeGroup();
            ((DataNode.IGroupBuilder)group).Set(NodeNames.gcoremediasource.NodeName, selroLixMediaSource);
          }
          ((DataNode.IGroupBuilder)selroLixMediaSource).Set(NodeNames.mcglobalno.NodeName, globalId)
                          .Set(NodeNames.mcglobalidentifier.NodeName, $"{"v1"}_{globalId}");
        }
      }
      metaDataInfo.frame = group;

      // Also send it to Hub
      var metaFrame = new MeldaTro.Metadata.MetadataFrame(group, pluginMessage.IsEvent);
      await _writer.WriteFrameAsync(metaFrame);

      if (group is not null)
      {
        var item = group;
        // TryWrite returns at once and its result is ignored, so an item the channel does not
        // accept is not forwarded.
        _forwardWriter.TryWrite(new Publish.ForwardMetadataItem(item, pluginMessage.IsEvent));
      }
    }
    return metaDataInfo;
  }
}
