using Alvezo.Metadata;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

/// <summary>
/// Converts a string with one or two comma separated integers into a group with 'min' and 'max' members.
/// If only one integer is present, it's used for both min and max.
/// If parsing fails, 0 (min) or the min (max) value is used as default.
/// </summary>
public class IntRangeMinMaxConverter : IValueConverter
{
    public static readonly IntRangeMinMaxConverter Instance = new IntRangeMinMaxConverter();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        var parts = rawValue.Split(',');
        // "5" gives min 5 and max 5; "3,x" gives min 3 and max 3; "x,7" gives min 0 and max 7.
        // Parts after the second are ignored.
        if (!int.TryParse(parts[0], out var min))
        {
            min = 0;
        }

        if (!int.TryParse(parts.Length > 1 ? parts[1] : parts[0], out var max))
        {
            max = min;
        }

        return DataNode.CreateGroup()
            .Set("min", min)
            .Set("max", max)
            .Build();
    }
}
