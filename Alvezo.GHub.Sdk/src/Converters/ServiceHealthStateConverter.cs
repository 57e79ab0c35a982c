using System.Text.Json;
using System.Text.Json.Serialization;

using Alvezo.GHub.Sdk.Utils;

namespace Alvezo.GHub.Sdk.Converters;

/// <summary>
/// JSON converter for ServiceHealthState enum that handles both string and integer values
/// </summary>
public class ServiceHealthStateConverter : JsonConverter<ServiceHealthState>
{
    public override ServiceHealthState Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            // String input matches enum names regardless of case. A null or empty string and any
            // unknown name fall back to shsUnknown.
            case JsonTokenType.String:
                var stringValue = reader.GetString();
                
                if (string.IsNullOrEmpty(stringValue))
                {
                    return ServiceHealthState.shsUnknown;
                }
                
                // Numeric strings also parse here without an IsDefined check, so undefined values
                // given as strings are kept.
                if (Enum.TryParse<ServiceHealthState>(stringValue, ignoreCase: true, out var parsedValue))
                {
                    return parsedValue;
                }
                
                // Fallback to shsUnknown for unrecognized string values
                return ServiceHealthState.shsUnknown;
                
            case JsonTokenType.Number:
                // GetInt32 throws for non-integral or out-of-range numbers. Defined integers map
                // directly, and others become shsUnknown.
                var intValue = reader.GetInt32();
                
                if (Enum.IsDefined(typeof(ServiceHealthState), intValue))
                {
                    return (ServiceHealthState)intValue;
                }
                
                // Fallback to shsUnknown for unrecognized integer values
                return ServiceHealthState.shsUnknown;
                
            // A JSON null or any structured token throws a JsonException.
            default:
                throw new JsonException($"Unexpected token type '{reader.TokenType}' when parsing ServiceHealthState");
        }
    }

    /// <summary>
    /// Values are written as names, so output round-trips through the string branch of Read.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ServiceHealthState value, JsonSerializerOptions options)
    {
        // Always write as string for better readability and interoperability
        writer.WriteStringValue(value.ToString());
    }
}
