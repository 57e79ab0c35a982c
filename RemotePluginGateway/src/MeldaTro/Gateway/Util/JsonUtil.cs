using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MeldaTro.Gateway.Util
{
    public class JsonUtil
    {
        /// <summary>
        /// Returns false both for invalid JSON and for valid JSON of another node type, such as an
        /// array when an object is wanted.
        /// </summary>
        public static bool TryParse<T>(string json, [MaybeNullWhen(false)] out T node) where T : JsonNode
        {
            try
            {
                if (JsonNode.Parse(json) is T parsed)
                {
                    node = parsed;
                    return true;
                }
            }
            catch(JsonException)
            {
                // ignore and just return false
            }
            node = default;
            return false;
        }
    }
}
