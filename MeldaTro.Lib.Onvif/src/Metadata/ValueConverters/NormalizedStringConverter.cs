/*
 * Returns the raw text passed through the context's string normalizer.
 */
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class NormalizedStringConverter : IValueConverter
{
    public static readonly NormalizedStringConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return ctx.StringNormalizer.Normalize(rawValue);
    }
}
