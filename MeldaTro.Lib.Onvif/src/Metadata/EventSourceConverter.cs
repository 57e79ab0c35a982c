using MeldaTro.Lib.Onvif.Metadata;
using MeldaTro.Lib.Onvif.Metadata.ValueConverters;

namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// Appends an event source value to the key of the current event state and returns the value unchanged.
/// </summary>
public class EventSourceConverter : IValueConverter
{
    /// <summary>
    /// Gets a single, stateless instance of this class.
    /// </summary>
    public static readonly EventSourceConverter Instance = new();

    /// <inheritdoc />
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // Source values make up the event key so different sources keep separate states.
        ctx.EventStateCache.AppendToKey(rawValue);
        return rawValue;
    }   
}
