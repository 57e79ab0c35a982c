/*
 * Parses action strings of the form Name (Key: Value, ...) into an ActionString that holds the
 * name and a dictionary of converted values. Both Parse overloads cut the input at the first NUL
 * and trim it. They then match the outer pattern, split the properties with PropertyRegex, and
 * reject any properties text the matches do not fully cover. Without parameter info, each value's
 * type is inferred from its shape. With an ActionInfosWrapper, the action name must be listed,
 * declared parameters are converted to their declared type, and undeclared keys fall back to
 * inference.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using MeldaTro.Gateway.Protobuf;
using Guid = System.Guid;

namespace MeldaTro.Gateway;

public class ActionStringParser
{
    /// <summary>
    /// Matches the whole string: the name is a run of characters other than whitespace and '(',
    /// followed by optional spaces and a parenthesised property list. For Start (Id: 5) the name is
    /// Start and the properties group is Id: 5.
    /// </summary>
    private static readonly Regex ActionStringRegex = new(
        @"^(?<name>[^\s\(]+)\s*\((?<properties>(?:[A-Za-z0-9]+\:\s*.+,?\s*)*)\)$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);
    /// <summary>
    /// A value is a number-like token, a quoted string ending at the first closing quote, or a
    /// brace group ending at the first '}'. The separating comma and spaces belong to the preceding
    /// match. For A: 1, B: 2 the matches are 'A: 1, ' (6 chars) and 'B: 2' (4 chars), which sum to
    /// the full length of 10, so the coverage check passes.
    /// </summary>
    private static readonly Regex PropertyRegex = new(
        @"(?<key>[A-Za-z0-9]+)\:\s*(?<value>(?:[0-9.e+-]+|"".*?""|\{.*?\}))(?:,\s*(?=[A-Za-z0-9]+\:)|$)",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Exact format for quoted date values, read with the invariant culture: a comma before the
    /// milliseconds, then a literal GMT followed by the offset.
    /// </summary>
    private static readonly string DateTimeFormat = "yyyy/MM/dd HH:mm:ss,fff 'GMT'%K";

    public class ActionString
    {
        public string Name = "";
        /// <summary>
        /// Keys are stored as written and compared case-sensitively; if a key repeats in one action
        /// string, the last value wins.
        /// </summary>
        public Dictionary<string, object> Properties = new Dictionary<string, object>();

        public override string ToString()
        {
            return $"{Name} ({string.Join(", ", Properties.Select(kvp => $"{kvp.Key}: {kvp.Value}"))})";
        }
    }

    /// <summary>
    /// Filled only by the typed ParseValue for Mediachannel parameters, from a brace value with
    /// exactly three elements.
    /// </summary>
    public class MediaChannel
    {
        public string Name = "";
        public long ChannelId;
        public int GlobalNo;
    }

    public static ActionString Parse(string input)
    {
        // Everything from the first NUL onward is dropped before matching, so trailing padding
        // cannot break the end-anchored pattern. An input that starts with NUL becomes empty and
        // fails the match.
        input = ClipByNullTermination(input).Trim();
        var result = new ActionString();

        var actionMatch = ActionStringRegex.Match(input);
        if (!actionMatch.Success)
        {
            throw new ArgumentException("Invalid input, action string is not of the format 'Name (Properties)'.");
        }

        result.Name = actionMatch.Groups["name"].Value;
        var propertiesStr = actionMatch.Groups["properties"].Value.Trim();
        var propertyMatches = PropertyRegex.Matches(propertiesStr);
        // Properties text that the property matches do not cover whole is rejected instead of
        // returning an action without the unmatched properties.
        if (propertyMatches.Sum(m => m.Length) != propertiesStr.Length)
        {
            throw new ArgumentException("Invalid input, action string properties are not of the format 'Key: Value'.");
        }

        foreach (Match kvp in propertyMatches)
        {
            var key = kvp.Groups["key"].Value.Trim();
            var value = kvp.Groups["value"].Value.Trim();

            result.Properties[key] = ParseValue(value);
        }

        return result;
    }

    public static ActionString Parse(string input, ActionInfosWrapper actionInfos)
    {
        input = ClipByNullTermination(input).Trim();
        var actionString = new ActionString();

        var actionMatch = ActionStringRegex.Match(input);
        if (!actionMatch.Success)
        {
            throw new ArgumentException("Invalid input, action string is not of the format 'Name (Properties)'.");
        }

        actionString.Name = actionMatch.Groups["name"].Value;
        // Name lookup is case-insensitive and takes the first listed match; with null actionInfos,
        // both the lookup and the unknown-action check are skipped.
        var actionInfo = actionInfos?.Actions.FirstOrDefault(a => a.Name.Equals(actionString.Name, StringComparison.OrdinalIgnoreCase));
        if (actionInfos != null && actionInfo == null)
        {
            throw new ArgumentException($"Unknown action '{actionString.Name}'. (Validation enforced by supplied ActionInfos)");
        }

        var propertiesStr = actionMatch.Groups["properties"].Value.Trim();
        var propertyMatches = PropertyRegex.Matches(propertiesStr);
        if (propertyMatches.Sum(m => m.Length) != propertiesStr.Length)
        {
            throw new ArgumentException("Invalid input, action string properties are not of the format 'Key: Value'.");
        }

        foreach (Match kvp in propertyMatches)
        {
            var key = kvp.Groups["key"].Value.Trim();
            var value = kvp.Groups["value"].Value.Trim();

            // Parameter lookup is case-insensitive, but the key is stored with the casing from the
            // input.
            var paramInfo = actionInfo?.Parameters.FirstOrDefault(e => e.Name.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (paramInfo != null)
            {
                actionString.Properties[key] = ParseValue(value, paramInfo.Type);
            }
            else
            {
                // Keys with no declared parameter, and every key when no action info was found,
                // use shape-based inference.
                actionString.Properties[key] = ParseValue(value);
            }
        }

        return actionString;
    }

    /// <summary>
    /// Infers a type from the value's shape. Quoted text becomes a DateTimeOffset if it fits
    /// DateTimeFormat, otherwise the inner string. Braces become an object array. Otherwise int,
    /// then long, then double are tried: 5 gives int, 3000000000 gives long, 1.5 gives double, and
    /// a lone - stays text.
    /// </summary>
    private static object ParseValue(string value, bool nested = false)
    {
        if (value.StartsWith('"') && value.EndsWith('"'))
        {
            var str = value[1..^1];
            if (DateTimeOffset.TryParseExact(str, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto))
            {
                return dto;
            }
            return str;
        }
        if (value.StartsWith('{') && value.EndsWith('}'))
        {
            if (nested)
            {
                throw new NotSupportedException("Multi-level property value collections are not supported.");
            }
            // Splitting on every comma means elements cannot contain commas. {} yields an array
            // holding one empty string, because splitting an empty string returns one empty
            // element. Elements are parsed with nested set, so an inner brace group throws.
            var elements = value[1..^1].Split(',', StringSplitOptions.TrimEntries);
            var parsedElements = new List<object>();
            foreach (var element in elements)
            {
                parsedElements.Add(ParseValue(element, true));
            }
            return parsedElements.ToArray();
        }
        if (int.TryParse(value, CultureInfo.InvariantCulture, out var intValue))
        {
            return intValue;
        }
        if (long.TryParse(value, CultureInfo.InvariantCulture, out var longValue))
        {
            return longValue;
        }
        if (double.TryParse(value, CultureInfo.InvariantCulture, out var doubleValue))
        {
            return doubleValue;
        }
        return value;
    }

    /// <summary>
    /// Converts a value to its declared parameter type. Each case returns on success and breaks on
    /// failure into the shared ArgumentException at the end. Date and Mediachannel throw their own
    /// error when the delimiters are missing, and the unsupported types throw
    /// NotImplementedException whatever the value.
    /// </summary>
    private static object ParseValue(string value, ActionParameterType type, bool nested = false)
    {
        switch (type)
        {
            case ActionParameterType.Bool:
                // Only 1 and 0 are accepted. Words such as true cannot reach here, because
                // PropertyRegex admits only number-like, quoted or braced values.
                if (value.Equals("1", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                if (value.Equals("0", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                break;
            case ActionParameterType.Date:
                // Unquoted text throws a specific error; quoted text that does not match
                // DateTimeFormat breaks to the generic error.
                if (value.StartsWith('"') && value.EndsWith('"'))
                {
                    var dateValue = value[1..^1];
                    if (DateTimeOffset.TryParseExact(dateValue, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto))
                    {
                        return dto;
                    }
                    break;
                }
                throw new ArgumentException("Invalid input, property date value is not in quotation marks.");
            case ActionParameterType.Int:
                if (int.TryParse(value, CultureInfo.InvariantCulture, out var intValue))
                {
                    return intValue;
                }
                break;
            case ActionParameterType.Long:
                if (long.TryParse(value, CultureInfo.InvariantCulture, out var longValue))
                {
                    return longValue;
                }
                break;
            case ActionParameterType.Num:
                if (double.TryParse(value, CultureInfo.InvariantCulture, out var doubleValue))
                {
                    return doubleValue;
                }
                break;
            case ActionParameterType.Text:
                if (value.StartsWith('"') && value.EndsWith('"'))
                {
                    return value[1..^1];
                }
                break;
            case ActionParameterType.Guid:
                // The raw value is parsed, so a quoted GUID keeps its quotes and fails, while a
                // braced GUID can parse.
                if (Guid.TryParse(value, out var guidValue))
                {
                    return guidValue;
                }
                break;
            case ActionParameterType.Mediachannel:
                if (value.StartsWith('{') && value.EndsWith('}'))
                {
                    if (nested)
                    {
                        throw new NotSupportedException("Multi-level property value collections are not supported.");
                    }
                    // Expects {channelId, globalNo, name}: {12, 3, Cam A} gives ChannelId 12,
                    // GlobalNo 3 and Name Cam A. The name is taken as is, so surrounding quotes
                    // are kept, and a comma inside it makes four elements and fails.
                    var mcElements = value[1..^1].Split(',', StringSplitOptions.TrimEntries);
                    if (mcElements.Length == 3 &&
                        long.TryParse(mcElements[0], CultureInfo.InvariantCulture, out var channelId) &&
                        int.TryParse(mcElements[1], CultureInfo.InvariantCulture, out var globalNo))
                    {
                        return new MediaChannel
                        {
                            ChannelId = channelId,
                            GlobalNo = globalNo,
                            Name = mcElements[2]
                        };
                    }
                    break;
                }
                throw new ArgumentException("Invalid input, property mediachannel value is not in curly braces.");
            case ActionParameterType.Eventtype:
                throw new NotImplementedException("ActionParameterType Eventtype is not supported.");
            case ActionParameterType.Resource:
                throw new NotImplementedException("ActionParameterType Ressource is not supported.");
            case ActionParameterType.Rect:
                throw new NotImplementedException("ActionParameterType Rect is not supported.");
            case ActionParameterType.Videoresultdataset:
                throw new NotImplementedException("ActionParameterType Videoresultdataset is not supported.");
            case ActionParameterType.Undefined:
                // Undefined returns the raw text, quotes included.
                return value;
        }
        throw new ArgumentException($"Invalid input, property value '{value}' is incompatible with expected parameter type '{type}'. (Validation enforced by supplied ActionInfos)");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static string ClipByNullTermination(string input)
    {
        var index = input.IndexOf('\0');
        return index != -1 ? input[..index] : input;
    }
}
