using Alvezo.Metadata;

namespace BackEnd.Tests.Metadata;

public class DataNodeTests
{
    [Fact]
    public void BuildersCreatePathsOnceAndMergeNestedGroups()
    {
        var frame = DataNode.CreateGroup();
        frame.GetGroup("a").Set("x", 1);
        frame.GetGroup("a").Set("y", 2);
        frame.Set("b", "not a group");
        frame.GetGroup("b").Set("z", 3);

        var incoming = DataNode.CreateGroup();
        incoming.GetGroup("a").Set("y", 20);
        incoming.Set("c", true);
        var group = frame.Build();
        group.Modify().Merge(incoming.Build()).Remove("c");

        Assert.True(group.TryGet("a", out DataNode.Group? a));
        Assert.Equal(new DataNode.Int(1), a["x"]);
        Assert.Equal(new DataNode.Int(20), a["y"]);
        Assert.True(group.TryGet<DataNode.Group>("b", out _));
        Assert.False(group.TryGet<DataNode.String>("b", out _));
        Assert.False(group.TryGetValue("c", out _));
    }

    [Fact]
    public void ListFindsAnEntryByValue()
    {
        var list = DataNode.CreateList();
        list.AddGroup().Set("id", "a");
        list.AddGroup().Set("id", "b");
        list.Add(5);

        var found = list.Find(n => n is DataNode.Group g && g.TryGetValue("id", out var v) && v.Equals(new DataNode.String("b")));

        Assert.Same(list.Build().Elements[1], found);
    }
}
