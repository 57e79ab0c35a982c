using System.Text.Json;
using System.Text.Json.Serialization;

using Alvezo.GHub.Sdk.Utils;

namespace Alvezo.GHub.Sdk.Converters;

/// <summary>
/// JSON converter for ResourceHealthState enum that handles both string and integer values
/// </summary>
public class ResourceHealthStateConverter : JsonConverter<ResourceHealthState>
{
    public override ResourceHealthState Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            // String input matches enum names regardless of case. A null or empty string and any
            // unknown name fall back to rhsUnknown instead of throwing.
            case JsonTokenType.String:
                var stringValue = reader.GetString();
                
                if (string.IsNullOrEmpty(stringValue))
                {
                    return ResourceHealthState.rhsUnknown;
                }
                
                // Enum.TryParse also accepts numeric strings such as "5", and those are not
                // checked with IsDefined, so an undefined number given as a string passes through.
                if (Enum.TryParse<ResourceHealthState>(stringValue, ignoreCase: true, out var parsedValue))
                {
                    return parsedValue;
                }
                
                // Fallback to rhsUnknown for unrecognized string values
                return ResourceHealthState.rhsUnknown;
                
            case JsonTokenType.Number:
                // GetInt32 throws for decimals or values outside the int range. Defined integers
                // map directly, and other integers become rhsUnknown.
                var intValue = reader.GetInt32();
                
                if (Enum.IsDefined(typeof(ResourceHealthState), intValue))
                {
                    return (ResourceHealthState)intValue;
                }
                
                // Fallback to rhsUnknown for unrecognized integer values
                return ResourceHealthState.rhsUnknown;
                
            // A JSON null or any object or array token throws rather than defaulting.
            default:
                throw new JsonException($"Unexpected token type '{reader.TokenType}' when parsing ResourceHealthState");
        }
    }

    public override void Write(Utf8JsonWriter writer, ResourceHealthState value, JsonSerializerOptions options)
    {
        // Always write as string for better readability and interoperability
        writer.WriteStringValue(value.ToString());
    }
}
