/*
 * Turns raw strings from event metadata into typed values for value bindings. Simple converters
 * parse text into a string, int, float or bool, falling back to a default on bad input. The axis
 * converters also apply a scale and offset taken from a Transform context variable. The ONVIF
 * converters resolve source and topic strings: some append the raw value to the event state cache
 * key, and the id converters look up a map stored in the context variables, returning Guid.Empty
 * when it is absent.
 */
using System;
using System.Globalization;
using System.Linq;
using MeldaTro.PluginLoader.Metadata.ContextVariables;
using MeldaTro.PluginLoader.Metadata.Utf8Cursor;

namespace MeldaTro.PluginLoader.Metadata.ValueConverters;

public class OnvifObjectIdConverter : IValueConverter
{
    public static readonly OnvifObjectIdConverter Instance = new();

    public const string OnvifObjectIdMap = "OnvifObjectIdMap";

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        if (!ctx.Variables.TryGetValue(OnvifObjectIdMap, out var mapObj)
            || mapObj is not IOnvifObjectIdMap map
        )
            return Guid.Empty;
        
        // Run for its effect on the context; its return value is discarded.
        _ = EventSourceConverter.Instance.Convert(ref ctx, rawValue);
        var moduleId = map.GetObjectIdByOnvifId(rawValue);
        return moduleId;
    }
}

public class OnvifTopicConverter : IValueConverter
{
    public static readonly OnvifTopicConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // Appended before any conversion, so the cache key holds the raw topic text, not the
        // expanded one.
        ctx.EventStateCache.AppendToKey(rawValue);
        
        var sb = new System.Text.StringBuilder();

        var search = 0;
        int slash;

        // Copies each slash-separated segment; a segment with a prefix is expanded, so
        // "tns1:VideoSource/MotionAlarm" becomes "{" + the namespace bound to tns1 +
        // "}VideoSource/MotionAlarm". Only the first colon in a segment counts as a prefix
        // separator.
        do
        {
            slash = rawValue.IndexOf('/', search);

            var end = slash == -1 ? rawValue.Length : slash;
            var colon = rawValue.IndexOf(':', search);
            if (colon != -1 && colon < end)
            {
                sb.Append('{');
                sb.Append(ctx.GlobalNamespaceManager.LookupNamespace(rawValue.Substring(search, colon - search)));
                sb.Append('}');
                sb.Append(rawValue, colon + 1, end - (colon + 1));
                sb.Append('/');
            }
            else
            {
                sb.Append(rawValue, search, end - search);
                sb.Append('/');
            }

            // Skips past the slash; a trailing slash ends the loop, so "a/b/" gives "a/b", and an
            // empty input gives an empty result.
            search = end + 1;
        } while (search < rawValue.Length);

        // Every pass of the loop appends a slash, so at least one is always there to drop.
        sb.Length -= 1; // Remove last '/'
        return sb.ToString();
    }
}

public class OnvifVideoSourceConverter : IValueConverter
{
    public static readonly OnvifVideoSourceConverter Instance = new();

    public const string OnvifVideoSourceMap = "OnvifVideoSourceMap";

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // The key is extended even when no video source map is present.
        ctx.EventStateCache.AppendToKey(rawValue);

        if (!ctx.Variables.TryGetValue(OnvifVideoSourceMap, out var mapObj)
            || mapObj is not IOnvifVideoSourceMap map
        )
            return Guid.Empty;

        var moduleId = map.GetVideoSourceModuleId(rawValue);
        return moduleId;
    }
}

public class StringValueConverter : IValueConverter
{
    public static readonly StringValueConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return rawValue;
    }
}

public class IntValueConverter : IValueConverter
{
    public static readonly IntValueConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        // Anything that fails to parse, including null or out-of-range text, yields 0.
        return int.TryParse(rawValue, CultureInfo.InvariantCulture, out var v) ? v : 0;
    }
}

public class FloatValueConverter : IValueConverter
{
    public static readonly FloatValueConverter Instance = new();

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        return float.TryParse(rawValue, CultureInfo.InvariantCulture, out var v) ? v : 0f;
    }
}

public class BoolValueConverter : IValueConverter
{
    public static readonly BoolValueConverter Instance = new();

    private static readonly string[] Truthy = { "true", "yes", "enable", "enabled" };

    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        var compare = StringComparer.InvariantCultureIgnoreCase;
        // Case-insensitive match against the list, e.g. "Enabled" is true; otherwise a whole
        // number above zero is true, so "2" gives true while "0", "-1" and "no" give false.
        var is_true = Truthy.Any(t => compare.Compare(t, rawValue) == 0);
        if (!is_true && int.TryParse(rawValue, out var value))
            is_true = value > 0;

        return is_true;
    }
}

public class TransformedAxisX : IValueConverter
{
    public static readonly TransformedAxisX Instance = new();

    public object Convert(ref ConvertContext context, string rawValue)
    {
        // Unparsable input counts as 0, so the result is then just TranslateX.
        if (!double.TryParse(rawValue, System.Globalization.NumberFormatInfo.InvariantInfo, out double input))
            input = 0;
        
        // A missing or wrongly typed Transform variable falls back to a new
        // TransformContextVariable with its default values.
        var transform = context.Variables.TryGetValue("Transform", out var xfrm_ctx)
            ? xfrm_ctx as TransformContextVariable ?? new TransformContextVariable()
            : new TransformContextVariable();
        
        // The result is a double, e.g. input 0.5 with ScaleX 2 and TranslateX -1 gives 0.
        return input * transform.ScaleX + transform.TranslateX;
    }
}

public class TransformedAxisY : IValueConverter
{
    public static readonly TransformedAxisY Instance = new();

    public object Convert(ref ConvertContext context, string rawValue)
    {
        // Same mapping as TransformedAxisX, but with the Y scale and offset.
        if (!double.TryParse(rawValue, System.Globalization.NumberFormatInfo.InvariantInfo, out double input))
            input = 0;
        
        var transform = context.Variables.TryGetValue("Transform", out var xfrm_ctx)
            ? xfrm_ctx as TransformContextVariable ?? new TransformContextVariable()
            : new TransformContextVariable();
        
        return input * transform.ScaleY + transform.TranslateY;
    }
}
