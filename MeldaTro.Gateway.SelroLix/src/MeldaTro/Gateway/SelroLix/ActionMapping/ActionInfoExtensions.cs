/*
 * Builds the text form of an action call, such as Name(a: 1, b: "x"), from caller-supplied
 * name/value pairs. Each pair is matched to one of the action's parameter definitions, and the
 * definition's type decides how the value is rendered: enum entries, quoted strings and
 * timestamps, invariant-culture numbers, or channels. Channel values are resolved through the
 * media channel service into a local id, a global id and a display name. The trailing separator is
 * trimmed before the closing parenthesis is added.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using MeldaTro.Gateway.Protobuf;
using Guid = System.Guid;

// ReSharper disable once CheckNamespace
namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public static class ActionInfoExtensions
{
    /// <summary>
    /// Invariant culture keeps the slashes and colons fixed. The literal GMT precedes the offset,
    /// so a one-hour offset renders as GMT+01:00.
    /// </summary>
    private static readonly string SelroLixDateTimeFormat = "yyyy/MM/dd HH:mm:ss,fff 'GMT'zzz";

    /// <summary>
    /// The channel service is awaited only for Channel parameters; every other type is rendered
    /// without a call. Output order follows the caller's sequence, not the action's parameter list.
    /// </summary>
    public static async Task<string> GenerateActionStringAsync(this ActionInfo action,
        RemotePluginGateway.API.Service.IMediaChannelService mediaChannels,
        IEnumerable<KeyValuePair<string, object>>       parameter)
    {
        var actionStringBuilder = new StringBuilder();

        actionStringBuilder.Append(action.Name).Append('(');

        foreach (var (name, value) in parameter)
        {
            // Matching ignores case, and the output uses the definition's spelling of the name
            // rather than the caller's key. Pairs that match no parameter are dropped.
            var param = action.Parameters.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

            if (param is null)
                continue;

            if (param.EnumValues.Count > 0)
            {
                ActionEnumEntry? entry;
                // A string picks an entry by name, ignoring case. Any other value is converted to
                // a number and matched by value; null converts to 0.
                if (value is string entryName)
                {
                    entry = param.EnumValues.FirstOrDefault(e =>
                        e.Name.Equals(entryName, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    var entryValue = Convert.ToInt64(value);
                    entry = param.EnumValues.FirstOrDefault(e => e.Value == entryValue);
                }

                // An unmatched value falls back to the first entry, which exists because this
                // branch requires a non-empty list.
                if (entry is null)
                    entry = param.EnumValues.First();

                // Numeric types write the entry's value and the String type writes its quoted
                // name. An entry Fast with value 2 becomes speed: 2 or speed: "Fast".
                switch (param.Type)
                {
                    case ActionParameterType.Uint32:
                    case ActionParameterType.Uint64:
                        actionStringBuilder.Append(param.Name);
                        actionStringBuilder.Append(": ");
                        actionStringBuilder.Append(entry.Value);
                        break;
                    case ActionParameterType.String:
                        actionStringBuilder.Append(param.Name);
                        actionStringBuilder.Append(": ");
                        actionStringBuilder.Append('"');
                        actionStringBuilder.Append(entry.Name);
                        actionStringBuilder.Append('"');
                        break;
                }
                actionStringBuilder.Append(", ");
            }
            else
            {
                switch (param.Type)
                {
                    case ActionParameterType.Timestamp:
                        // IFormattable values such as DateTime and DateTimeOffset use the fixed
                        // format; anything else falls back to its ToString.
                        string s = value is IFormattable f ? f.ToString(SelroLixDateTimeFormat, DateTimeFormatInfo.InvariantInfo) : value.ToString() ?? string.Empty;
                        actionStringBuilder.Append($"{param.Name}: \"{s}\"");
                        break;
                    case ActionParameterType.String:
                        actionStringBuilder.Append($"{param.Name}: \"{value}\"");
                        break;
                    case ActionParameterType.Channel:
                        Guid mediaChannel;
                        // A Guid is used as is. Other values go through their string form, and
                        // blank or unparsable text becomes Guid.Empty, which is still looked up.
                        if (value is Guid cid)
                            mediaChannel = cid;
                        else
                        {
                            var channelText = Convert.ToString(value);
                            if (string.IsNullOrWhiteSpace(channelText) || !Guid.TryParse(channelText, out mediaChannel))
                                mediaChannel = Guid.Empty;
                        }
                        var localId = 0; var globalId = 0; var channelName = string.Empty;

                        var mediaChannelResult = await mediaChannels.GetMediaChannel(mediaChannel);
                        // If the result holds a channel (its first case), that channel's ids and
                        // name are used. Otherwise the value renders as {0, 0, ""}.
                        if (mediaChannelResult.TryPickT0(out var channel, out var _))
                        {
                            localId = channel.LocalId;
                            globalId = channel.GlobalId;
                            channelName = channel.DisplayName ?? string.Empty;
                        }

                        // The doubled braces are literal, so local 3, global 7 and name Door give
                        // cam: {3, 7, "Door"}.
                        actionStringBuilder.Append($"{param.Name}: {{{localId}, {globalId}, \"{channelName}\"}}");
                        break;
                    case ActionParameterType.Double:
                        decimal dbl = 0;
                        // The value is converted through decimal with invariant culture, and a
                        // format or cast failure leaves 0. Decimal output has no exponent, so the
                        // string "1.5" prints as 1.5.
                        try { dbl = Convert.ToDecimal(value, NumberFormatInfo.InvariantInfo); }
                        catch (FormatException) { } catch (InvalidCastException) { }

                        var s3 = dbl.ToString(NumberFormatInfo.InvariantInfo);
                        actionStringBuilder.Append($"{param.Name}: {s3}");
                        break;
                    case ActionParameterType.Uint32:
                        int ui32 = 0;
                        // A ulong or uint is cast rather than converted. Other values go through
                        // Convert with invariant culture, and a format or cast failure leaves 0.
                        switch (value)
                        {
                            case ulong ui64: ui32 = (int) ui64; break;
                            case uint ui32v: ui32 = (int) ui32v; break;
                            default:
                                try { ui32 = Convert.ToInt32(value, NumberFormatInfo.InvariantInfo); }
                                catch (FormatException) { } catch (InvalidCastException) { }
                                break;
                        }

                        var s2 = ui32.ToString(NumberFormatInfo.InvariantInfo);
                        actionStringBuilder.Append($"{param.Name}: {s2}");
                        break;
                    case ActionParameterType.Uint64:
                        long i64 = 0;
                        // A ulong is cast directly. Other values are converted, and a failure
                        // leaves 0.
                        if (value is ulong ull)
                            i64 = (long) ull;
                        else
                        {
                            try { i64 = Convert.ToInt64(value, NumberFormatInfo.InvariantInfo); }
                            catch (FormatException) { } catch (InvalidCastException) { }
                        }

                        var s1 = i64.ToString(NumberFormatInfo.InvariantInfo);
                        actionStringBuilder.Append($"{param.Name}: {s1}"); 
                        break;
                    default:
                        actionStringBuilder.Append($"{param.Name}: {value}"); 
                        break;
                }
                actionStringBuilder.Append(", ");
            }
        }

        // Every rendered parameter ends with ", ", so when anything follows the opening
        // parenthesis the last two characters are dropped. "Move(speed: 5, " becomes "Move(speed:
        // 5)", and an action with no matched parameters yields "Move()".
        if (actionStringBuilder.Length > (action.Name.Length + 1))
            actionStringBuilder.Length -= 2;

        actionStringBuilder.Append(')');
        return actionStringBuilder.ToString();
    }
}
