/*
 * Parses the text with the invariant culture into a DateTimeOffset. Text that cannot be parsed
 * gives the Unix epoch instead of failing, and OutputTarget stores the result as a UTC DateTime.
 */
using System;
using System.Globalization;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class DateTimeConverter : IValueConverter
{
    public static readonly DateTimeConverter Instance = new();
    
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return DateTimeOffset.TryParse(
                   rawValue,
                   CultureInfo.InvariantCulture,
                   out var result
               )
            ? result
            : DateTimeOffset.UnixEpoch;
    }
}
