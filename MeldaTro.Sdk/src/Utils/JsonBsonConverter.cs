/*
 * Lets System.Text.Json read and write LiteDB BsonDocument values by routing them through a
 * JsonObject and the conversion extensions. Reading a JSON null as the whole document throws
 * JsonException. Written documents lose their "_id".
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using LiteDB;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace MeldaTro.Sdk.Utils;

public class JsonBsonConverter: JsonConverter<BsonDocument>
{
    public override BsonDocument? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return (JsonSerializer.Deserialize<JsonObject>(ref reader, options) ?? throw new JsonException("Invalid JSON object."))
            .ToBsonDocument();
    }

    public override void Write(Utf8JsonWriter writer, BsonDocument value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, value.ToJsonObject(), options);
    }
}
