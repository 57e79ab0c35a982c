/*
 * Adds the raw topic to the event-state key, then rewrites each "prefix:name" segment as
 * "{namespace}name" and joins the segments with '/'. With tns1 mapped to N, "tns1:RuleEngine/Rule"
 * becomes "{N}RuleEngine/Rule".
 */
using System.Text;
using MeldaTro.Lib.Onvif.Metadata.ConverterEngine;
using MeldaTro.Metadata;

namespace MeldaTro.Lib.Onvif.Metadata.ValueConverters;

public class OnvifTopicConverter : IValueConverter
{
    public static readonly OnvifTopicConverter Instance = new();
    public object Convert(ref ConvertContext ctx, string rawValue)
    {
        ctx.EventStateCache.AppendToKey(rawValue);
        var sb = new StringBuilder();
        var i = 0;
        var j = 0;
        do
        {
            var nextSlash = rawValue.IndexOf('/', i);
            j = nextSlash == -1 ? rawValue.Length : nextSlash;
            var nextColon = rawValue.IndexOf(':', i);
            if (nextColon != -1 && nextColon < j)
            {
                sb.Append('{');
                // An unknown prefix resolves to null and adds nothing, so the segment becomes
                // "{}name".
                sb.Append(ctx.GlobalNamespaceManager.LookupNamespace(rawValue.Substring(i, nextColon - i)));
                sb.Append('}');
                sb.Append(rawValue, nextColon + 1, j - nextColon - 1);
                sb.Append('/');
            }
            else
            {
                sb.Append(rawValue, i, j - i);
                sb.Append('/');
            } 
            i = j + 1;
        } while (i < rawValue.Length);
        // The loop always runs once and adds a '/', so an empty input ends as "" and "a/" ends as
        // "a".
        sb.Length -= 1; // trim the last '/'
        return sb.ToString();
    }
}
