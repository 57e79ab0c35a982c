using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MeldaTro.SharedUtils;

public class JsonConvertHelper
{
  private readonly List<JsonConverter> _converters;

  public JsonConvertHelper(List<JsonConverter> converters)
  {
    _converters = converters;
  }

  /// <summary>
  /// JsonSerializer.Serialize with the exact same behavior as JsonConvert.SerializeObject.
  /// </summary>
  /// <param name="obj">The object to serialize</param>
  /// <returns>The JSON formatted string</returns>
  /// <exception cref="SerializationException">When <see cref="JsonSerializer.Serialize"/> throws a <see cref="JsonException"/></exception>
  public string SerializeObject(object? obj)
  {
    try
    {
      var options = new JsonSerializerOptions
      {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
      };

      _converters.ForEach(c => options.Converters.Add(c));

      return JsonSerializer.Serialize(obj, options);
    }
    catch (JsonException e)
    {
      throw new SerializationException(e.Message, e);
    }
  }

  /// <summary>
  /// JsonSerializer.Deserialize with the exact same behavior as JsonConvert.DeserializeObject.
  /// </summary>
  /// <param name="type">The type used to Deserialize</param>
  /// <param name="obj">The Json string to deserialize</param>
  /// <returns>An object of Type <paramref name="type"/></returns>
  /// <exception cref="SerializationException">When <see cref="JsonSerializer.Deserialize"/> throws a <see cref="JsonException"/></exception>
  public object? DeserializeObject(Type type, string obj)
  {
    try
    {
      // Parsing first makes malformed JSON surface as a JsonException here, which the catch below
      // rewraps; the parsed document is never disposed.
      var doc = JsonDocument.Parse(obj);
      var options = new JsonSerializerOptions();

      _converters.ForEach(c => options.Converters.Add(c));

      // Only JsonException is rewrapped; an ArgumentNullException for a null string, or a
      // converter throwing another type, escapes unchanged.
      return JsonSerializer.Deserialize(doc, type, options);
    }
    catch (JsonException e)
    {
      throw new SerializationException(e.Message, e);
    }
  }

  /// <summary>
  /// JsonSerializer.Deserialize with the exact same behavior as JsonConvert.DeserializeObject, then
  /// cast to Type T.
  /// </summary>
  /// <param name="obj">The Json string to deserialize</param>
  /// <typeparam name="T">The type to cast to</typeparam>
  /// <returns>An object of Type <typeparamref name="T"/></returns>
  /// <exception cref="SerializationException">When <see cref="JsonSerializer.Deserialize"/> throws a <see cref="JsonException"/></exception>
  public T? DeserializeObject<T>(string obj)
  {
    var returnValue = DeserializeObject(typeof(T), obj);
    // A JSON "null" literal yields null here, so the caller gets default(T), which is 0 or false
    // for value types rather than an error.
    if (returnValue != null)
    {
      // The cast throws InvalidCastException, not SerializationException, if a converter returns
      // an object that is not a T.
      return (T)returnValue;
    }

    return default(T);
  }
}
