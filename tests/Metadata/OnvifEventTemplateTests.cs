using System.Xml;
using System.Xml.Linq;
using Alvezo.Metadata;
using Alvezo.Metadata.MultiFormat;
using BackEnd.Tests.Loader;
using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.PluginLoader.Metadata;
using MeldaTro.Sdk.Metadata;
using Microsoft.Extensions.Logging.Abstractions;

namespace BackEnd.Tests.Metadata;

/// <summary>
/// A camera event through the ONVIF metadata module's generated template, the loader's converter and the gateway's publisher.
/// </summary>
[Collection("Metadata templates")]
public class OnvifEventTemplateTests
{
    private const string TopicSet = """
        <tns1:Device xmlns:tns1="http://www.onvif.org/ver10/topics" xmlns:wstop="http://docs.oasis-open.org/wsn/t-1" xmlns:tt="http://www.onvif.org/ver10/schema"><Trigger>
          <DigitalInput wstop:topic="true"><tt:MessageDescription IsProperty="true">
            <tt:Source><tt:SimpleItemDescription Name="InputToken" Type="tt:ReferenceToken"/></tt:Source>
            <tt:Data><tt:SimpleItemDescription Name="LogicalState" Type="xs:boolean"/></tt:Data>
          </tt:MessageDescription></DigitalInput>
        </Trigger></tns1:Device>
        """;

    private static string Event(string topic) => $"""
        <tt:MetadataStream xmlns:tt="http://www.onvif.org/ver10/schema" xmlns:wsnt="http://docs.oasis-open.org/wsn/b-2" xmlns:tns1="http://www.onvif.org/ver10/topics">
          <tt:Event><wsnt:NotificationMessage>
            <wsnt:Topic Dialect="http://www.onvif.org/ver10/tev/topicExpression/ConcreteSet">{topic}</wsnt:Topic>
            <wsnt:Message><tt:Message UtcTime="2024-01-01T10:00:01Z" PropertyOperation="Changed">
              <tt:Source><tt:SimpleItem Name="InputToken" Value="DigitalInput_1"/></tt:Source>
              <tt:Data><tt:SimpleItem Name="LogicalState" Value="true"/></tt:Data>
            </tt:Message></wsnt:Message>
          </wsnt:NotificationMessage></tt:Event>
        </tt:MetadataStream>
        """;

    /// <summary>The module generates its templates from the camera's topic set, then the loader's converter is made (as OnRuntimeDataReady does).</summary>
    private static List<DataNode.Group> ConvertEvents(params string[] topics)
    {
        var module = new OnvifMetadataModule();
        ((IBaseModulePreInit)module).Logger = NullLogger.Instance;
        var doc = new XmlDocument();
        doc.LoadXml(TopicSet);
        Assert.True(module.GenerateKeyedTemplates([doc.DocumentElement!]));

        using var converter = new OnvifXmlMetadataConverterFactory(Path.Combine(AppContext.BaseDirectory, "MetadataTemplates"))
            .Create(new Dictionary<string, Guid>(), NullLogger.Instance);
        var events = new List<DataNode.Group>();
        converter.MetadataFrameConverted += (frame, isEvent) => { if (isEvent) events.Add(frame); };
        foreach (var topic in topics)
            converter.ConvertOnvifXml(Event(topic));
        return events;
    }

    [Fact]
    public void TheTemplateGeneratedFromTheTopicSetConvertsTheCamerasEvent()
    {
        var frame = Assert.Single(ConvertEvents("tns1:Device/Trigger/DigitalInput"));

        Assert.Equal(new DateTimeOffset(2024, 1, 1, 10, 0, 1, TimeSpan.Zero), frame.At<DataNode.Group>("time").At<DataNode.DateTimeOffset>("local").Value);
        var input = frame.At<DataNode.Group>("digitalInput");
        Assert.Equal(("DigitalInput_1", "true"), (input.At<DataNode.String>("inputToken").Value, input.At<DataNode.String>("logicalState").Value));
        Assert.False(frame.TryGet<DataNode.List>("unknownXml", out _));
    }

    [Fact]
    public async Task AnEventWithoutTemplateHasNoTimeAndIsNotPublished()
    {
        var (untemplated, templated) = ConvertEvents("tns1:Device/Trigger/Unknown", "tns1:Device/Trigger/DigitalInput") is [var a, var b] ? (a, b) : throw new Xunit.Sdk.XunitException("two events expected");
        Assert.True(untemplated.TryGet<DataNode.List>("unknownXml", out _));
        Assert.False(untemplated.TryGet<DataNode.Group>("time", out _));

        // Both leave the metadata module as its PushMetadataFrame sends them: stamped with the linked image module.
        var imageModule = Guid.NewGuid();
        foreach (var frame in new[] { untemplated, templated })
            frame.Modify().GetGroup("source").Set("video", imageModule);

        var first = await GatewayMetadataTests.FirstPublishedFrame(imageModule, untemplated, templated);
        Assert.True(MultiFormatIo.Instance.TryReadNode(first.Data.Span, out var node));
        Assert.True(((DataNode.Group)node!).TryGet<DataNode.Group>("digitalInput", out _));
        Assert.Equal(new DateTimeOffset(2024, 1, 1, 10, 0, 1, TimeSpan.Zero), first.UtcTime.ToDateTimeOffset());
    }

    [Fact]
    public void ACameraDeclaringWsa5GetsAMotionAlarmTemplateBoundToTheLowerCasedExtension()
    {
        XNamespace tt = "http://www.onvif.org/ver10/schema";
        var topics = XElement.Parse("""
            <tns1:VideoSource xmlns:tns1="http://www.onvif.org/ver10/topics" xmlns:tt="http://www.onvif.org/ver10/schema"><MotionAlarm>
              <tt:MessageDescription IsProperty="true">
                <tt:Source><tt:SimpleItemDescription Name="Source" Type="tt:ReferenceToken"/></tt:Source>
                <tt:Data><tt:SimpleItemDescription Name="State" Type="xs:boolean"/><tt:SimpleItemDescription Name="Count" Type="xsd:integer"/></tt:Data>
              </tt:MessageDescription>
            </MotionAlarm></tns1:VideoSource>
            """);

        var template = KeyedTemplateConverter.ConvertFromXml(topics.Descendants(tt + "MessageDescription").Single(), out var extension,
            new() { ["tns1"] = "http://www.onvif.org/ver10/topics", ["wsa5"] = "http://www.w3.org/2005/08/addressing" });

        Assert.Equal("MotionAlarm", extension);
        var state = template.Descendants(tt + "SimpleItem").Single(e => (string?)e.Attribute("Name") == "State");
        Assert.Equal("#EventState[motionAlarm.detected]", (string?)state.Attribute("Value"));
        // an item without a conversion binds as the type that the extension schema declares for it
        Assert.Equal("#Int[motionAlarm.count]", (string?)template.Descendants(tt + "SimpleItem").Single(e => (string?)e.Attribute("Name") == "Count").Attribute("Value"));
    }
}
