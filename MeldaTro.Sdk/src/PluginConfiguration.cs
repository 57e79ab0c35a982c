/*
 * Reads a whole configuration file into a string once, when constructed, and returns that raw text
 * unparsed on every later call.
 */
using System.IO;
using System.Text.Json;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.Sdk;

public class PluginConfiguration : IPluginConfig
{
    private readonly string _pluginConfiguration = string.Empty;

    public PluginConfiguration(string file, string pluginName)
    {
        // A null, empty or missing path keeps the empty string instead of throwing.
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return;
        }

        using var reader = new StreamReader(file);
        var jsonString = reader.ReadToEnd();
        _pluginConfiguration = jsonString;
    }


    public string GetPluginConfiguration()
    {
        return _pluginConfiguration;
    }
}
