using System.Text.Json;
using System.Text.Json.Serialization;

namespace MeldaTro.Sdk.Utils;

/// <summary>
/// Writes every enum as its integer value, and reads either a number or a name. The factory uses
/// reflection to close InnerJsonIntegerEnumConverter over each requested enum type.
/// </summary>
public sealed class JsonIntegerEnumConverter : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

    public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
    {
        var converterType = typeof(InnerJsonIntegerEnumConverter<>).MakeGenericType(type);
        // Activator needs the nested converter's parameterless constructor. A null result is
        // turned into a JsonException.
        var converter = Activator.CreateInstance(converterType) as JsonConverter;

        return converter == null
            ? throw new JsonException("Failed to create instance of InnerJsonIntegerEnumConverter")
            : converter;
    }

    private sealed class InnerJsonIntegerEnumConverter<T> : JsonConverter<T>
        where T : struct, Enum
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // GetInt32 throws for fractional numbers or numbers beyond Int32. Enum.ToObject
                // accepts integers that match no named member, so those read without error.
                return (T)Enum.ToObject(typeof(T), reader.GetInt32());
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                string? enumString = reader.GetString();

                // An exact-case match wins over a case-insensitive one. Enum.TryParse also accepts
                // numeric strings such as "3". A JSON null string fails both tries and throws.
                if (Enum.TryParse<T>(enumString, ignoreCase: false, out var result) ||
                    Enum.TryParse<T>(enumString, ignoreCase: true, out result))
                {
                    return result;
                }

                throw new JsonException($"Failed to parse \"{enumString}\" into Enum \"{typeof(T)}\".");
            }

            throw new JsonException($"Unexpected token type {reader.TokenType}. Expected {JsonTokenType.Number} or {JsonTokenType.String}.");
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // The value is written as a plain number, so names are never emitted even if a name
            // was read.
            writer.WriteNumberValue(Convert.ToInt32(value));
        }
    }
}
