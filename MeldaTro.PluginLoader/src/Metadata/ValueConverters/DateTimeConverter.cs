/*
 * Parses a time string with invariant culture, treating values without an offset as UTC; input
 * that fails to parse becomes the Unix epoch instead of throwing.
 */
using System;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

public class DateTimeConverter : IValueConverter
{
    public static readonly DateTimeConverter Instance = new DateTimeConverter();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return DateTimeOffset.TryParse(rawValue, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var dt)
            ? dt
            : DateTimeOffset.UnixEpoch;
    }
}
