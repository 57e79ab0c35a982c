/*
 * Reads "min,max" into a Group with "min" and "max". "5" gives 5/5, "3,x" gives 3/3, "x,7" gives
 * 0/7, and an empty string gives 0/0.
 */
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class IntRangeMinMaxConverter : IValueConverter
{
    public static readonly IntRangeMinMaxConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        var valueParts = rawValue.Split(',');
        if (!int.TryParse(valueParts[0], out var min)) min = 0;
        if (!int.TryParse(valueParts.Length > 1 ? valueParts[1] : valueParts[0], out var max)) max = min;
        return DataNode.CreateGroup()
            .Set("min", min)
            .Set("max", max)
            .Build();
    }
}
