/*
 * Converts between LiteDB BSON values and System.Text.Json nodes in both directions through
 * mutually recursive extension methods. Documents map to objects, arrays map to arrays, and
 * scalars map through their raw CLR values. Going to JSON drops the "_id" key from every document,
 * so a round trip does not bring it back. Going to BSON, a JsonValue is unwrapped first as a
 * JsonElement, then as its stored CLR object, and each is matched to a BsonValue constructor.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using LiteDB;
using MeldaTroSkia = SkiaSharp;

namespace MeldaTro.Sdk.Utils;

public static class DataConversionExtensions
{
    public static JsonArray ToJsonArray(this BsonArray bson)
    {
        var arr = new JsonArray();
        foreach (var item in bson)
            arr.Add(item.ToJsonNode());
        return arr;
    }

    public static JsonNode ToJsonNode(this BsonValue bson)
    {
        // Documents and arrays recurse. Any other BsonValue, including BSON null, is wrapped
        // through its RawValue.
        return bson switch
        {
            BsonDocument doc => doc.ToJsonObject(),
            BsonArray arr => arr.ToJsonArray(),
            _ => JsonValue.Create(bson?.RawValue)
        };
    }

    public static JsonObject ToJsonObject(this BsonDocument bson)
    {
        var obj = new JsonObject();
        // A null document gives an empty object rather than throwing.
        if (bson == null)
            return obj;
        foreach (var (key, value) in bson.RawValue)
        {
            // Skipping "_id" keeps the LiteDB key out of the JSON, and ToBsonDocument never puts
            // it back.
            if(key == "_id")
                continue;
            obj.Add(key, value.ToJsonNode());
        }
            

        return obj;
    }

    public static BsonValue ToBsonValue(this System.Text.Json.Nodes.JsonNode node)
    {
        // A null child node, which is how JSON null is stored inside arrays and objects, falls to
        // the last arm and becomes BSON null.
        return node switch
        {
            JsonValue val =>
                val.TryGetValue<JsonElement>(out var element) ? element.ToBsonValue() :
                val.TryGetValue<object>(out var raw)         ? raw.ToBsonValue()     : new BsonValue(),
            JsonArray arr  => arr.ToBsonArray(),
            JsonObject obj => obj.ToBsonDocument(),
            _              => new BsonValue()
        };
    }
    
    public static BsonDocument ToBsonDocument(this System.Text.Json.Nodes.JsonObject o)
    {
        var doc = new BsonDocument();
        // The recursion preserves nested objects and arrays at any depth.
        foreach (var (key, node) in o)
            doc.Add(key, node.ToBsonValue());
        return doc;
    }

    public static BsonArray ToBsonArray(this JsonArray a)
    {
        var arr = new BsonArray();

        foreach (var node in a)
            arr.Add(node.ToBsonValue());
        return arr;
    }

    public static BsonValue ToBsonValue(this JsonElement element)
    {
        return element.ValueKind switch
        {
            JsonValueKind.Object => System.Text.Json.Nodes.JsonObject.Create(element)!.ToBsonDocument(),
            JsonValueKind.Array  => System.Text.Json.Nodes.JsonArray.Create(element)!.ToBsonArray(),
            JsonValueKind.String => new BsonValue(element.GetString()),
            JsonValueKind.Number => element.TryGetInt64(out var l)
                ? new BsonValue(l)
                : new BsonValue(element.GetDouble()),
            JsonValueKind.True  => new BsonValue(true),
            JsonValueKind.False => new BsonValue(false),
            JsonValueKind.Null  => new BsonValue(),
            _ => throw new ArgumentOutOfRangeException(nameof(element))
        };
    }

    public static BsonValue ToBsonValue(this object value)
    {
        // Unlike the JsonElement path, an int stays Int32 here. Types not listed, such as float,
        // go to the BsonValue(object) fallback.
        return value switch
        {
            bool b         => new BsonValue(b),
            byte[] bytes   => new BsonValue(bytes),
            DateTime dt    => new BsonValue(dt),
            decimal dec    => new BsonValue(dec),
            double d       => new BsonValue(d),
            Guid g         => new BsonValue(g),
            int i          => new BsonValue(i),
            long l         => new BsonValue(l),
            string s       => new BsonValue(s),
            null           => new BsonValue(),
            _              => new BsonValue(value) // fallback
        };
    }
}
