using System;
using MeldaTro.Lib.Onvif.Metadata;
using MeldaTro.Lib.Onvif.Metadata.ValueConverters;

namespace MeldaTro.Lib.Onvif.Metadata;

/// <summary>
/// Appends an event state value to the value of the current event state and converts it into a <see cref="bool" />
/// value that denotes the event state.
/// </summary>
public class EventStateConverter : IValueConverter
{
    /// <summary>
    /// Gets a single, stateless instance of this class.
    /// </summary>
    public static readonly EventStateConverter Instance = new();

    /// <inheritdoc />
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // The raw text goes into the state value before conversion, so the cached comparison uses
        // the camera's own text.
        ctx.EventStateCache.AppendToValue(rawValue);
        return BoolValueConverter.Instance.Convert(ref ctx, rawValue);
    }   
}
