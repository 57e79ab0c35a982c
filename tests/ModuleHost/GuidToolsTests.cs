using Alvezo.Shared.Modules.Tools;

namespace BackEnd.Tests.ModuleHost;

public class GuidToolsTests
{
    [Fact]
    public void UuidV8_CarriesTimestampVersionAndVariant_AndSortsWithinOneMillisecond()
    {
        var ts = DateTimeOffset.FromUnixTimeMilliseconds(1_700_000_000_000);
        var ids = Enumerable.Range(0, 5).Select(_ => GuidTools.CreateVersionUUIDv8(ts).ToString("N")).ToArray();
        Assert.All(ids, id => Assert.StartsWith("018bcfe56800" + "8", id));
        Assert.All(ids, id => Assert.Contains(id[16], "89ab"));
        Assert.Equal(ids.Order(StringComparer.Ordinal), ids);
        Assert.Equal(5, ids.Distinct().Count());
    }
}
