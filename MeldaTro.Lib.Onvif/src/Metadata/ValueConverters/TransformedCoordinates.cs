/*
 * Parses an axis coordinate with the invariant culture and falls back to 0. It applies value *
 * Scale + Translate using the "Transform" variable, or a new TransformContextVariable when that
 * variable is absent. With ScaleX 0.5 and TranslateX 0.5, -1 maps to 0 and 1 maps to 1. The double
 * result is stored as Float by OutputTarget.
 */
using System.Globalization;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Lib.Onvif.Metadata.ContextVariables;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class TransformedAxisX : IValueConverter
{
    public static readonly TransformedAxisX Instance = new();
    public object Convert(ref ConvertContext context, string rawValue)
    {
        if (!double.TryParse(rawValue, NumberFormatInfo.InvariantInfo, out var coordinate)) coordinate = 0.0;
        if (!context.Variables.TryGetValue("Transform", out var o) || o is not TransformContextVariable variable)
        {
            variable = new TransformContextVariable();
        }

        coordinate = coordinate * variable.ScaleX + variable.TranslateX;
        return coordinate;
    }
}

public class TransformedAxisY : IValueConverter
{
    public static readonly TransformedAxisY Instance = new();
    public object Convert(ref ConvertContext context, string rawValue)
    {
        if (!double.TryParse(rawValue, NumberFormatInfo.InvariantInfo, out var coordinate)) coordinate = 0.0;
        if (!context.Variables.TryGetValue("Transform", out var o) || o is not TransformContextVariable variable)
        {
            variable = new TransformContextVariable();
        }
        
        // Same mapping as the X axis, using the Y scale and translation.
        coordinate = coordinate * variable.ScaleY + variable.TranslateY;
        return coordinate;
    }
}
