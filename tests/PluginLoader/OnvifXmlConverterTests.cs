using Alvezo.Metadata;
using MeldaTro.PluginLoader.Metadata;
using Microsoft.Extensions.Logging.Abstractions;

namespace BackEnd.Tests.Loader;

[Collection("Metadata templates")]
public class OnvifXmlConverterTests
{

    [Fact]
    public void Shipped_templates_convert_analytics_frames_and_motion_events()
    {
        var video = Guid.NewGuid();
        var factory = new OnvifXmlMetadataConverterFactory(Path.Combine(AppContext.BaseDirectory, "MetadataTemplates"));
        using var converter = factory.Create(new Dictionary<string, Guid> { ["VideoSource_1"] = video }, NullLogger.Instance);
        var frames = new List<(DataNode.Group Frame, bool IsEvent)>();
        converter.MetadataFrameConverted += (frame, isEvent) => frames.Add((frame, isEvent));

        converter.ConvertOnvifXml("""
            <tt:MetadataStream xmlns:tt="http://www.onvif.org/ver10/schema" xmlns:wsnt="http://docs.oasis-open.org/wsn/b-2" xmlns:tns1="http://www.onvif.org/ver10/topics">
              <tt:VideoAnalytics>
                <tt:Frame UtcTime="2024-01-01T10:00:00Z">
                  <tt:Object ObjectId="7">
                    <tt:Appearance>
                      <tt:Shape><tt:BoundingBox left="-0.5" top="0.5" right="0.25" bottom="-0.25"/></tt:Shape>
                      <tt:Class><tt:Type Likelihood="0.9">Human</tt:Type></tt:Class>
                    </tt:Appearance>
                  </tt:Object>
                </tt:Frame>
              </tt:VideoAnalytics>
              <tt:Event>
                <wsnt:NotificationMessage>
                  <wsnt:Topic Dialect="http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet">tns1:VideoSource/MotionAlarm</wsnt:Topic>
                  <wsnt:Message>
                    <tt:Message UtcTime="2024-01-01T10:00:01Z">
                      <tt:Source><tt:SimpleItem Name="Source" Value="VideoSource_1"/></tt:Source>
                      <tt:Data><tt:SimpleItem Name="State" Value="true"/></tt:Data>
                    </tt:Message>
                  </wsnt:Message>
                </wsnt:NotificationMessage>
              </tt:Event>
            </tt:MetadataStream>
            """);

        var (analytics, _) = Assert.Single(frames, f => !f.IsEvent);
        var obj = (DataNode.Group)analytics.At<DataNode.List>("objects").Elements.Single();
        Assert.NotEqual(Guid.Empty, obj.At<DataNode.Group>("object").At<DataNode.Uuid>("id").Value);
        Assert.Equal(-0.5f, obj.At<DataNode.Group>("imagePos").At<DataNode.Group>("bounding").At<DataNode.Float>("x0").Value);
        var label = (DataNode.Group)obj.At<DataNode.Group>("class").At<DataNode.List>("labels").Elements.Single();
        Assert.Equal("human", label.At<DataNode.String>("type").Value);

        var (motion, _) = Assert.Single(frames, f => f.IsEvent);
        Assert.True(motion.At<DataNode.Group>("motion").At<DataNode.Bool>("detected").Value);
        Assert.Equal(video, motion.At<DataNode.Group>("source").At<DataNode.Uuid>("video").Value);
    }

    [Fact]
    public void A_frame_whose_element_declares_a_default_namespace_converts()
    {
        var factory = new OnvifXmlMetadataConverterFactory(Path.Combine(AppContext.BaseDirectory, "MetadataTemplates"));
        using var converter = factory.Create(new Dictionary<string, Guid>(), NullLogger.Instance);
        var frames = new List<(DataNode.Group Frame, bool IsEvent)>();
        converter.MetadataFrameConverted += (frame, isEvent) => frames.Add((frame, isEvent));

        converter.ConvertOnvifXml("""
            <tt:MetadataStream xmlns:tt="http://www.onvif.org/ver10/schema">
              <VideoAnalytics xmlns="http://www.onvif.org/ver10/schema">
                <Frame UtcTime="2024-01-01T10:00:00Z">
                  <Object ObjectId="7"><Appearance><Shape><BoundingBox left="-0.5" top="0.5" right="0.25" bottom="-0.25"/></Shape></Appearance></Object>
                </Frame>
              </VideoAnalytics>
            </tt:MetadataStream>
            """);

        var (analytics, isEvent) = Assert.Single(frames);
        Assert.False(isEvent);
        var obj = (DataNode.Group)analytics.At<DataNode.List>("objects").Elements.Single();
        Assert.Equal(-0.5f, obj.At<DataNode.Group>("imagePos").At<DataNode.Group>("bounding").At<DataNode.Float>("x0").Value);
    }
}

internal static class DataNodeTestExtensions
{
    public static T At<T>(this DataNode.Group group, string key) where T : DataNode => Assert.IsType<T>(group.Properties[key]);
}
