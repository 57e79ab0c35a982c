/*
 * Appends each event source value to the event-state cache's current key and returns the raw
 * string unchanged.
 */
namespace MeldaTro.PluginLoader.Metadata;

public class EventSourceConverter : IValueConverter
{
    public static readonly EventSourceConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        ctx.EventStateCache.AppendToKey(rawValue);
        return rawValue;
    }
}
