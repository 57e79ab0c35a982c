using MeldaTro.Api.Interfaces;
using System.Text.Json.Nodes;
using System.Text.Json;
using PluginLoader;
using Models;
using MeldaTro.Api.Enums;
using MeldaTro.Sdk.Utils;
using MeldaTro.Api.Structures;
using Alvezo.Metadata.Utilities;

namespace MeldaTro.Sdk;

/// <summary>
/// Represents the plugin-level settings.
/// </summary>
public class PluginSettings : IBasePluginSettings
{
    /// <summary>
    /// The device settings.
    /// </summary>
    public BaseDeviceSettings DeviceSettings { get; set; } = new BaseDeviceSettings();

    /// <summary>
    /// The head settings.
    /// </summary>
    public Dictionary<int, BaseChannelSettings> ChannelSettings { get; set; } = new Dictionary<int, BaseChannelSettings>();

    /// <summary>
    /// Constructs a plugin with the specified number of heads and default settings.
    /// </summary>
    /// <param name="maxImageModules"></param>
    private PluginSettings(int maxImageModules)
    {
        // create the head settings
        for (int i = 0; i < maxImageModules; i++)
        {
            // Channel keys run from 0 to maxImageModules - 1, and each HeadId equals its key; for
            // example 3 modules give keys 0, 1 and 2.
            ChannelSettings[i] = new BaseChannelSettings() { HeadId = (i) };
        }
    }

    /// <summary>
    /// Remembered so that channels read later from JSON get a fresh instance of the same
    /// individual-settings type.
    /// </summary>
    private readonly Type? _individualChannelSettingsType = null;

    /// <summary>
    /// Constructs a new settings instance.
    /// </summary>
    /// <param name="maxImageModules"></param>
    /// <param name="individualPluginSettings"></param>
    /// <param name="individualChannelSettings"></param>
    private PluginSettings(int maxImageModules, IndividualPluginSettingsBase? individualPluginSettings, IndividualChannelSettingsBase? individualChannelSettings)
        : this(maxImageModules)
    {
        // Assigned after the chained constructor has created the channel entries.
        this.DeviceSettings.IndividualSettings = individualPluginSettings;

        if (individualChannelSettings != null)
        {
            this._individualChannelSettingsType = individualChannelSettings.GetType();

            // create all head settings
            for (int headCounter = 0; headCounter < maxImageModules; headCounter++)
            {
                // Each channel gets its own individual-settings instance of the same type, so a
                // change made through one channel is not seen by the others.
                ChannelSettings[headCounter].IndividualSettings = headCounter == 0
                    ? individualChannelSettings
                    : (IndividualChannelSettingsBase?)Activator.CreateInstance(this._individualChannelSettingsType);
            }
        }
    }

    /// <summary>
    /// Constructs a new settings instance.
    /// </summary>
    /// <param name="deviceSettings"></param>
    /// <param name="channelSettings"></param>
    private PluginSettings(BaseDeviceSettings deviceSettings, Dictionary<int, BaseChannelSettings> channelSettings)
    {
        this.DeviceSettings = deviceSettings;

        // The individual type is taken from the first channel only; if the dictionary is empty or
        // that entry has none, channels read from JSON later get none either.
        this._individualChannelSettingsType = channelSettings.FirstOrDefault().Value?.IndividualSettings?.GetType();

        this.ChannelSettings = channelSettings;
    }

    /// <summary>
    /// Constructs a new settings instance.
    /// </summary>
    /// <param name="pluginSettings"></param>
    /// <param name="individualPluginSettings"></param>
    /// <param name="individualChannelSettings"></param>
    private PluginSettings(string pluginSettings, IndividualPluginSettingsBase? individualPluginSettings, IndividualChannelSettingsBase? individualChannelSettings)
    {
        DeviceSettings.IndividualSettings = individualPluginSettings;

        // Only the type is kept; each channel read from JSON gets its own new instance of it.
        _individualChannelSettingsType = individualChannelSettings?.GetType();

        // An empty string leaves the default settings in place and creates no channels.
        if (pluginSettings.Length > 0)
        {
            JsonObject? jsonObj = PluginCommandHelper.DeserializeObject<JsonObject>(pluginSettings);
            if (jsonObj != null)
                ReadJsonObject(jsonObj);
        }
    }

    /// <summary>
    /// Create the instance
    /// </summary>
    public static PluginSettings Create(int maxImageModules = 0)
    {
        return new PluginSettings(maxImageModules);
    }

    /// <summary>
    /// Create the instance
    /// </summary>
    /// <typeparam name="T1">The derived type of <see cref="IndividualPluginSettingsBase"/></typeparam>
    public static PluginSettings Create<T1>(int maxImageModules)
        where T1 : IndividualPluginSettingsBase, new()
    {
        return new PluginSettings(maxImageModules, new T1(), null);
    }

    /// <summary>
    /// Create the instance
    /// </summary>
    /// <typeparam name="T1">The derived type of <see cref="IndividualPluginSettingsBase"/></typeparam>
    /// <typeparam name="T2">The derived type of <see cref="IndividualChannelSettingsBase"/></typeparam>
    public static PluginSettings Create<T1, T2>(int maxImageModules) 
        where T1 : IndividualPluginSettingsBase, new() 
        where T2 : IndividualChannelSettingsBase, new()
    {
        return new PluginSettings(maxImageModules, new T1(), new T2());
    }

    /// <summary>
    /// Create the instance
    /// </summary>
    public static PluginSettings Create(BaseDeviceSettings deviceSettings, Dictionary<int, BaseChannelSettings> channelSettings)
    {
        return new PluginSettings(deviceSettings, channelSettings);
    }

    /// <summary>
    /// Gets settings from Json.
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public static PluginSettings Parse(string json)
    {
        return new PluginSettings(json, null, null);
    }

    /// <summary>
    /// Gets settings from Json.
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public static PluginSettings Parse<T1>(string json)
        where T1 : IndividualPluginSettingsBase, new()
    {
        return new PluginSettings(json, new T1(), null);
    }

    /// <summary>
    /// Gets settings from Json.
    /// </summary>
    /// <param name="json"></param>
    /// <returns></returns>
    public static PluginSettings Parse<T1, T2>(string json)
        where T1 : IndividualPluginSettingsBase, new()
        where T2 : IndividualChannelSettingsBase, new()
    {
        return new PluginSettings(json, new T1(), new T2());
    }

    /// <summary>
    /// Get the <see cref="JsonObject"/>.
    /// </summary>
    /// <returns></returns>
    public virtual JsonObject GetJsonObject()
    {
        var channelsJson = new JsonObject();

        // Keys are written as decimal strings, which ReadJsonObject parses back to ints.
        foreach (var key in ChannelSettings.Keys)
            channelsJson[key.ToString()] = ChannelSettings[key].GetJsonObject();

        var jsonObj = new JsonObject
        {
            ["DeviceSettings"] = DeviceSettings.GetJsonObject(),
            ["ChannelSettings"] = channelsJson,
        };

        return jsonObj;
    }

    /// <summary>
    /// Gets settings from a <see cref="JsonObject"/>.
    /// </summary>
    /// <returns></returns>
    public virtual void ReadJsonObject(JsonObject jsonObj)
    {
        if (jsonObj["DeviceSettings"] is JsonObject deviceSettings)
            DeviceSettings.ReadJsonObject(deviceSettings);

        // Each channel found in the JSON replaces any existing entry with a fresh object, so
        // earlier values for that channel are discarded; channels missing from the JSON are kept.
        if (jsonObj["ChannelSettings"] is JsonObject channelSettings)
        {
            foreach (KeyValuePair<string, JsonNode?> pair in channelSettings)
            {
                // Keys that are not integers, and values that are not objects, are skipped without
                // error.
                if (int.TryParse(pair.Key, out int channelId))
                {
                    if (pair.Value is JsonObject channelSettingsObj)
                    {
                        object? individualChannelSettings = null;

                        if (_individualChannelSettingsType is not null)
                            individualChannelSettings = Activator.CreateInstance(_individualChannelSettingsType) as IndividualChannelSettingsBase;

                        ChannelSettings[channelId] = new BaseChannelSettings()
                        {
                            IndividualSettings = (IndividualChannelSettingsBase?)individualChannelSettings
                        };

                        ChannelSettings[channelId].ReadJsonObject(channelSettingsObj);
                    }
                }
            }
        }
    } 

    public override string ToString()
    {
        return PluginCommandHelper.SerializeObject(GetJsonObject());
    }

    /// <summary>
    /// Gets the current channel settings.
    /// </summary>
    /// <returns></returns>
    public BaseChannelSettings GetChannelSettings(Guid imageModuleId)
    {
        // Returns null when no channel has this image module id; with duplicate ids, the first
        // match in dictionary order is returned.
        return ChannelSettings.Where(x => x.Value.ImageModuleId == imageModuleId).FirstOrDefault().Value;
    }

    /// <summary>
    /// Internal merge of plugin settings with Json.
    /// </summary>
    /// <param name="json"></param>
    void IBasePluginSettings.MergeWithJson(string json)
    {
        // Blank or non-object JSON leaves the settings unchanged; invalid JSON makes
        // JsonNode.Parse throw.
        if (string.IsNullOrWhiteSpace(json))
            return;

        if (JsonNode.Parse(json) is not JsonObject jsonObj)
            return;

        ReadJsonObject(jsonObj);
    }
}
