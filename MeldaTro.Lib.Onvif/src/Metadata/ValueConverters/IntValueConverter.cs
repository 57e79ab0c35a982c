/*
 * Parses an int with the invariant culture; text that cannot be parsed, such as "1.5", gives 0.
 */
using System.Globalization;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class IntValueConverter : IValueConverter
{
    public static readonly IntValueConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return int.TryParse(
            rawValue,
            CultureInfo.InvariantCulture,
            out var result)
            ? result
            : 0;
    }
}
