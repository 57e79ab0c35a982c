/*
 * Parses a time string with invariant culture and converts it to offset zero, so a value given at
 * +02:00 is shifted back two hours. Values without an offset count as UTC, and input that fails to
 * parse yields the Unix epoch.
 */
using System;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

public class DateTimeUtcConverter : IValueConverter
{
    public static readonly DateTimeUtcConverter Instance = new DateTimeUtcConverter();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return DateTimeOffset.TryParse(rawValue, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal, out var dt)
            ? dt.ToUniversalTime()
            : DateTimeOffset.UnixEpoch.ToUniversalTime();
    }
}
