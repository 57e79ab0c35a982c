/*
 * Returns the raw text unchanged.
 */
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class StringValueConverter : IValueConverter
{
    public static readonly StringValueConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return rawValue;
    }
}
