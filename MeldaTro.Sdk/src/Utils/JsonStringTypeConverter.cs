/*
 * Writes a Type as its FullName and reads it back as a NetType that only has FullName set. Reading
 * therefore never looks the name up among loaded assemblies.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Models;

namespace MeldaTro.Sdk.Utils;

public class JsonStringTypeConverter: JsonConverter<Type>
{
    public override Type? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null becomes an empty name instead of failing.
        var typeName = reader.GetString() ?? string.Empty;
        Type type = new NetType{FullName = typeName};
        return type;
    }

    public override void Write(Utf8JsonWriter writer, Type value, JsonSerializerOptions options)
    {
        var typeName = value.FullName;
        writer.WriteStringValue(typeName);
    }
}
