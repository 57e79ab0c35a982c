/*
 * Holds a parsed JSON settings tree in memory and reads or writes values in it by colon-separated
 * paths such as "Logging:LogLevel:Default". Writes go through SetValueRecursively, which creates
 * missing intermediate objects on the way down. Reads go through GetValueRecursively and are then
 * converted to string or int. Changes stay in the tree until Save, SaveAs or SaveTo serializes it
 * as JSON. Most operations report failure by returning false, null, an empty string or zero
 * instead of throwing.
 */
namespace Alvezo.Modules.DefaultServices.ApplicationSettingsWriter;
using Ports;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;

public class AppSettingsConfig : IAppSettingsConfig
{
    private readonly string _fileName;
    private readonly JsonNode _jsonObj = JsonValue.Create(0)!;

    /// <summary>
    /// The node is stored by reference, so edits made through this object also change the node the
    /// caller passed in.
    /// </summary>
    public AppSettingsConfig(string fileName, JsonNode node)
    {
        _fileName = fileName;
        _jsonObj = node;
    }

    /// <summary>
    /// Configs loaded from a stream get an empty name, so Save on them returns false: writing to an
    /// empty path throws, and SaveAs catches it.
    /// </summary>
    public string FileName => _fileName;

    /// <summary>
    /// Example: AddOrUpdate("A:B", "x") on {} gives {"A":{"B":"x"}}; an existing leaf or section at
    /// "A:B" is replaced.
    /// </summary>
    public bool AddOrUpdate(string key, string value) => SetValueRecursively(key, _jsonObj, value);

    public bool AddOrUpdate(string key, int value) => SetValueRecursively(key, _jsonObj, value);
    public bool Save() => SaveAs(FileName);

    public bool SaveAs(string filePath)
    {
        try
        {
            // Any exception from serializing or writing the file is caught and turned into false.
            var options = new JsonSerializerOptions() { TypeInfoResolver = new DefaultJsonTypeInfoResolver(), WriteIndented = true };
            var json = _jsonObj?.ToJsonString(options);
            File.WriteAllText(filePath, json);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool SaveTo(Stream stream)
    {
        try
        {
            var json = _jsonObj?.ToJsonString(new JsonSerializerOptions { WriteIndented = true });
            // The writer is flushed but not disposed, so the caller's stream stays open and
            // positioned just after the written JSON.
            TextWriter writer = new StreamWriter(stream);
            writer.Write(json);
            // StreamWriter buffers its output, so without this flush the JSON might never reach
            // the stream.
            writer.Flush();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns compact JSON; unlike the save methods there is no try, so serialization errors reach
    /// the caller.
    /// </summary>
    public string? GetJson()
    {
        var options = new JsonSerializerOptions() { TypeInfoResolver = new DefaultJsonTypeInfoResolver() };
        return _jsonObj.ToJsonString(options);
    }

    /// <summary>
    /// Splits off the first path segment, ensures it exists, then either recurses with the rest or
    /// sets the leaf. Example: "A:B:C" handles "A", then "B:C", then "B", and finally stores the
    /// value at "C". If a segment is an existing number or string, indexing into it throws and the
    /// exception becomes false.
    /// </summary>
    private static bool SetValueRecursively<T>(string sectionPathKey, JsonNode jsonObj, T value)
    {
        try
        {
            // split the string at the first ':' character
            var remainingSections = sectionPathKey.Split(":", 2);
            var currentSection = remainingSections[0];

            // The indexer also returns null for an explicit JSON null, so such an entry is
            // replaced by an empty object.
            if (jsonObj[currentSection] == null) // check if the current section exists
                jsonObj[currentSection] = new JsonObject();

            if (remainingSections.Length > 1)
            {
                // construct the next section path
                var nextSection = remainingSections[1];

                var currentNode = jsonObj[currentSection];
                if (currentNode == null) return false;
                SetValueRecursively(nextSection, currentNode, value);
            }
            else
            {
                // we have reached the final key
                jsonObj[currentSection] = JsonValue.Create(value);
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// The cast does not convert between JSON types, so reading a numeric value this way throws
    /// instead of returning its text.
    /// </summary>
    private static string? GetStringValueRecursively(string key, JsonNode jNode)
    {
        var value = GetValueRecursively(key, jNode);
        return value is null ? null : (string?)value!;
    }

    private static int? GetIntValueRecursively(string key, JsonNode jNode)
    {
        var value = GetValueRecursively(key, jNode);
        return value is null ? null : (int?)value!;
    }

    /// <summary>
    /// AsObject sits outside the try, so a non-object root throws to the caller. In a nested call
    /// the exception is caught by the parent's try and becomes null.
    /// </summary>
    private static JsonValue? GetValueRecursively(string key, JsonNode jNode)
    {
        var jObject = jNode.AsObject();
        try
        {
            // Ausschneiden: Name der Sektion (bis zum ersten ':') und evtl. die Sub-Key-Fragmente
            var mainAndSubKeys = key.Split([':'], 2);
            var sectionOfCurrentKey = mainAndSubKeys[0];

            // A missing key and a key holding JSON null both read as absent.
            if (jObject == null || jObject[sectionOfCurrentKey] == null) return null;
            JsonNode? subNode = jObject[sectionOfCurrentKey];
            if (subNode == null) return null;

            // If there is a next part of the Key (':') get the value recursive
            if (mainAndSubKeys.Length > 1)
                return GetValueRecursively(mainAndSubKeys[1], subNode);

            // else return the value
            return subNode.AsValue();
        }
        catch (Exception)
        {
            // Also reached when the final node is an object or array, because AsValue throws for
            // those, so a key naming a section reads as absent.
            return null;
        }
    }

    // Get value from key : string
    public string GetString(string key)
    {
        // A missing key and a stored empty string both give the same result.
        return GetStringValueRecursively(key, _jsonObj) ?? string.Empty;
    }

    // Get value from key : integer
    public int GetInteger(string key)
    {
        // Missing keys read as 0, the same as a stored zero.
        return GetIntValueRecursively(key, _jsonObj) ?? 0;
    }

    // Returns true if value key exists
    public bool ExistsValue(string key)
    {
        // True only for leaf values; sections and null entries count as missing.
        return GetValueRecursively(key, _jsonObj) != null;
    }
}
