/*
 * Appends each event state value to the event-state cache's current value, then returns
 * BoolValueConverter's result for the same string.
 */
using MeldaTro.PluginLoader.Metadata.ValueConverters;

namespace MeldaTro.PluginLoader.Metadata;

public class EventStateConverter : IValueConverter
{
    public static readonly EventStateConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        ctx.EventStateCache.AppendToValue(rawValue);
        return BoolValueConverter.Instance.Convert(ref ctx, rawValue);
    }
}
