/*
 * Returns true for "true", "yes", "enable" or "enabled" in any case, or for an integer above zero;
 * "1" gives true, while "0", "-3" and "on" give false.
 */
using System;
using System.Linq;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class BoolValueConverter : IValueConverter
{
    public static readonly BoolValueConverter Instance = new();
    private static readonly string[] Truthy = ["true", "yes", "enable", "enabled"];

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        var compare = StringComparer.InvariantCultureIgnoreCase;
        var isTruthy = Truthy.Any(t => compare.Compare(t, rawValue) == 0);
        if (!isTruthy && int.TryParse(rawValue, out var asInt))
        {
            isTruthy = asInt > 0;
        }

        return isTruthy;
    }
}
