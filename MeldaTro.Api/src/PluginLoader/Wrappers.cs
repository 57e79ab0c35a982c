using Google.Protobuf;
using Models.PluginLoader;

namespace PluginLoader;

/// <summary>The .Wrap() extensions that put lists and dictionaries into their wrapper messages (PluginLoader/Types.proto), and GetValue() back.</summary>
public static class Wrappers
{
    public static StringListWrapper Wrap(this IEnumerable<string> value) => new() { Value = { value } };

    public static GuidListWrapper Wrap(this IEnumerable<Guid> value) => new() { Value = { value.Select(g => (Models.Uuid)g) } };

    public static RemotePluginInfoListWrapper Wrap(this IEnumerable<RemotePluginInfo> value) => new() { Value = { value } };

    public static ImageStreamInfoListWrapper Wrap(this IEnumerable<ImageStreamInfo> value) => new() { Value = { value } };

    public static ImageResolutionListWrapper Wrap(this IEnumerable<ImageResolution> value) => new() { Value = { value } };

    public static GuidTypeDictWrapper Wrap(this IDictionary<Guid, Type> value) =>
        new() { Value = { value.ToDictionary(kv => kv.Key.ToString("D"), kv => (Models.NetType)kv.Value) } };

    public static GuidStringDictWrapper Wrap(this IDictionary<Guid, string> value) =>
        new() { Value = { value.ToDictionary(kv => kv.Key.ToString("D"), kv => kv.Value) } };

    public static List<string> GetValue(this StringListWrapper wrapper) => wrapper.Value.ToList();

    public static List<Guid> GetValue(this GuidListWrapper wrapper) => wrapper.Value.Select(u => u.GetValue()).ToList();

    public static List<RemotePluginInfo> GetValue(this RemotePluginInfoListWrapper wrapper) => wrapper.Value.ToList();

    public static List<ImageStreamInfo> GetValue(this ImageStreamInfoListWrapper wrapper) => wrapper.Value.ToList();

    public static Dictionary<Guid, Type?> GetValue(this GuidTypeDictWrapper wrapper) =>
        wrapper.Value.ToDictionary(kv => Guid.Parse(kv.Key), kv => (Type?)kv.Value);

    public static Dictionary<Guid, string> GetValue(this GuidStringDictWrapper wrapper) =>
        wrapper.Value.ToDictionary(kv => Guid.Parse(kv.Key), kv => kv.Value);
}
