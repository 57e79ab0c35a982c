using Alvezo.Metadata;
using Alvezo.Metadata.Utilities;
using Microsoft.Extensions.Logging.Abstractions;

namespace BackEnd.Tests.Metadata;

public class TrackerTests
{
    private static DataNode.Group Frame(Guid objectId, DateTimeOffset time, float x)
    {
        var frame = DataNode.CreateGroup();
        frame.GetGroup("time").Set("local", time);
        var obj = frame.GetList("objects").AddGroup();
        obj.GetGroup("object").Set("id", objectId);
        obj.GetGroup("imagePos").GetGroup("bounding")
            .Set("onvifrectformat", false).Set("x0", x).Set("y0", 0.2f).Set("x1", x + 0.1f).Set("y1", 0.5f);
        obj.GetGroup("class").GetList("labels").AddGroup().Set("type", "Human").Set("likelihood", 0.9f);
        return frame.Build();
    }

    [Fact]
    public async Task FramesOfOneObjectMakeOneTrackThatIsSentWhenFinalized()
    {
        var tracker = new RemotePluginMetaDataTracker(new ObjectTrackerConfig(), new VideoHistory(2), NullLoggerFactory.Instance)
        {
            TestMode_SupressChannel = true,
        };
        var updates = new List<bool>();
        tracker.OnTrackUpdated += (_, isNew) => updates.Add(isNew);
        var id = Guid.NewGuid();
        var start = DateTimeOffset.UtcNow;

        for (int i = 0; i < 3; i++)
            await tracker.NotifyObjectAsync(Frame(id, start.AddMilliseconds(100 * i), 0.1f + 0.05f * i), "cam");

        Assert.Equal([true, false, false], updates);
        Assert.Equal(id, Assert.Single(tracker.GetTracks()).Properties.ObjectId);
        Assert.False(tracker.TracksToSendChannel.Reader.TryRead(out _));

        tracker.TrackFinalizeTime_ms = 0;
        await tracker.NotifyObjectAsync(DataNode.CreateGroup().Build(), "cam");

        Assert.True(tracker.TracksToSendChannel.Reader.TryRead(out var sent));
        Assert.True(sent.TryGet("objects", out DataNode.List? objects));
        var sentObject = Assert.IsType<DataNode.Group>(Assert.Single(objects.Elements));
        Assert.Equal(id, ObjectDataNode.ReadID(sentObject));
        Assert.Equal("human", ObjectDataNode.ReadClassNode(sentObject, out _).ToLowerInvariant());
    }

    [Fact]
    public void ObjectsOfAFrameAreReadWithTheTrackersConfig()
    {
        var config = new ObjectTrackerConfig { ProbabilityUpdateFactor = 0.5f };
        var list = new TObjectList(Frame(Guid.NewGuid(), DateTimeOffset.UtcNow, 0.1f), NullLogger.Instance, config);
        Assert.Equal(0.5f, Assert.Single(list.Objects).ProbabilityFactor);
    }
}
