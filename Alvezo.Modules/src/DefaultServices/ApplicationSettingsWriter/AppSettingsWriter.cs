/*
 * Parses JSON settings from a file or a stream into a JsonNode tree and wraps it in an
 * AppSettingsConfig. For file loads the config remembers the path, so Save writes back to it.
 * LoadFromString skips comments and allows trailing commas. File loads log errors and return null,
 * which LoadFromFile turns into a FileLoadException carrying the path; stream loads throw
 * directly.
 */
namespace Alvezo.Modules.DefaultServices.ApplicationSettingsWriter;
using Ports;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

public class AppSettingsWriter : IAppSettingsWriter
{
    private readonly ILogger<AppSettingsWriter> _logger;

    public AppSettingsWriter(ILogger<AppSettingsWriter> logger)
    {
        _logger = logger;
    }

    public IAppSettingsConfig LoadFromFile(string filePath)
    {
        var node = LoadJson(filePath);
        if (node == null) throw new FileLoadException(filePath);
        return new AppSettingsConfig(filePath, node);
    }

    public IAppSettingsConfig Load(Stream stream)
    {
        JsonNode? node = LoadJson(stream);
        if (node == null) throw new FileLoadException("Filestream");
        // No path is known, so the config gets an empty file name.
        return new AppSettingsConfig(string.Empty, node);

    }


    public IAppSettingsConfig LoadDefaultFile()
    {
        // DefaultPath is resolved against the current working directory each time this is called.
        return LoadFromFile(IAppSettingsWriter.DefaultPath);
    }

    /// <summary>
    /// Disposing the StreamReader also closes the caller's stream.
    /// </summary>
    public JsonNode LoadJson(Stream stream)
    {
        using TextReader reader = new StreamReader(stream);
        var json = reader.ReadToEnd();
        var output = LoadFromString(json);
        if (output == null)
        {
            _logger.LogError("Failed to load json from stream");
            throw new FileLoadException("Stream");
        }

        return output;
    }

    /// <summary>
    /// Catches every failure, including JsonException from parsing, logs it and returns null.
    /// </summary>
    public JsonNode? LoadJson(string filePath)
    {
        _logger.LogDebug("Loading json from: {filePath}", filePath);
        try
        {
            var json = File.ReadAllText(filePath);

            var output = LoadFromString(json);
            return output;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Exception loading json file: {filePath} exception", filePath);
            return null;
        }
    }

    private static JsonNode LoadFromString(string json)
    {
        var options = new JsonSerializerOptions()
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        // Input that is the JSON literal null deserializes to null and is rejected here with a
        // JsonException.
        var output = JsonSerializer.Deserialize<JsonNode>(json, options) ?? throw new JsonException("Failed to load json from string: " + json);
        return output;
    }
}
