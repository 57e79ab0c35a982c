using Alvezo.Metadata;

namespace BackEnd.Tests.Metadata;

internal static class MetadataTree
{
    // A frame holding every node kind.
    public static DataNode.Group Sample(bool isEvent = false, Guid? video = null)
    {
        var frame = DataNode.CreateGroup();
        frame.GetGroup("source").Set("video", video ?? Guid.NewGuid());
        frame.GetGroup("time").Set("local", new DateTimeOffset(2026, 5, 17, 11, 9, 49, 502, TimeSpan.FromHours(2)));
        frame.Set("utc", new DateTime(2026, 5, 17, 9, 9, 49, DateTimeKind.Utc))
            .Set("age", TimeSpan.FromMilliseconds(1500))
            .Set("image", new byte[] { 1, 2, 3, 0, 255 })
            .Set("event", isEvent);
        frame.GetList("objects").AddGroup()
            .Set("type", "Human")
            .Set("likelihood", 0.74f)
            .Set("count", -3);
        return frame.Build();
    }

    public static void AssertSame(DataNode expected, DataNode actual)
    {
        switch (expected)
        {
            case DataNode.Group g:
                var other = Assert.IsType<DataNode.Group>(actual);
                Assert.Equal(g.Properties.Keys.Order(), other.Properties.Keys.Order());
                foreach (var (key, child) in g.Properties)
                    AssertSame(child, other.Properties[key]);
                break;
            case DataNode.List l:
                var list = Assert.IsType<DataNode.List>(actual);
                Assert.Equal(l.Elements.Count, list.Elements.Count);
                for (int i = 0; i < l.Elements.Count; i++)
                    AssertSame(l.Elements[i], list.Elements[i]);
                break;
            case DataNode.Buffer b:
                Assert.Equal(b.Value.ToArray(), Assert.IsType<DataNode.Buffer>(actual).Value.ToArray());
                break;
            default:
                Assert.Equal(expected, actual);
                break;
        }
    }
}
