/*
 * Parses a float with the invariant culture; text that cannot be parsed gives 0 instead of
 * failing.
 */
using System.Globalization;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class FloatValueConverter : IValueConverter
{
    public static readonly FloatValueConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return float.TryParse(
            rawValue,
            CultureInfo.InvariantCulture,
            out var result)
            ? result
            : 0;
    }
}
