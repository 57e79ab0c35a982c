/*
 * Parses a time string with invariant culture, treating values without an offset as UTC, and
 * converts the result to the machine's local offset. Input that fails to parse yields the Unix
 * epoch in local time.
 */
using System;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

public class DateTimeLocalConverter : IValueConverter
{
    public static readonly DateTimeLocalConverter Instance = new DateTimeLocalConverter();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return DateTimeOffset.TryParse(rawValue, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var dt)
            ? dt.ToLocalTime()
            : DateTimeOffset.UnixEpoch.ToLocalTime();
    }
}
