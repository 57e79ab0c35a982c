using Alvezo.Metadata;
using Alvezo.Metadata.Mapping;

namespace BackEnd.Tests.Metadata;

public class MappingTests
{
    public enum Kind { None, Person, Vehicle }

    public class Sighting
    {
        public string Name { get; set; } = "";
        public int Count { get; set; }
        public double Height { get; set; }
        public Kind Kind { get; set; }
        public List<string> Tags { get; set; } = [];
        [Key("seen")] public DateTimeOffset LastSeen { get; set; }
        [Ignore] public string Secret { get; set; } = "";
    }

    [Fact]
    public void ModelMapsToAGroupAndBack()
    {
        var model = new Sighting
        {
            Name = "gate", Count = 16_777_217, Height = 1.75, Kind = Kind.Vehicle, Tags = ["a", "b"],
            LastSeen = new DateTimeOffset(2026, 1, 2, 3, 4, 5, TimeSpan.FromHours(1)), Secret = "x",
        };

        var node = Assert.IsType<DataNode.Group>(MappingBuilder.Map(model));
        var back = Assert.IsType<Sighting>(MappingBuilder.Map(node, typeof(Sighting)));

        Assert.Equal(["count", "height", "kind", "name", "seen", "tags"], node.Properties.Keys.Order());
        Assert.Equal(model.Name, back.Name);
        Assert.Equal(model.Count, back.Count);
        Assert.Equal(1.75, back.Height, 5);
        Assert.Equal(Kind.Vehicle, back.Kind);
        Assert.Equal(model.Tags, back.Tags);
        Assert.Equal(model.LastSeen, back.LastSeen);
        Assert.Equal("", back.Secret);
    }
}
