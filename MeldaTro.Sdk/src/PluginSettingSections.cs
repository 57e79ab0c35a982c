/*
 * Converts plugin device and channel settings to and from System.Text.Json JsonObject trees.
 * PluginJsonSettingsBase handles flat sections by serializing the whole object with
 * PluginCommandHelper and reading it back. BaseDeviceSettings and BaseChannelSettings build their
 * JSON key by key and pass nested sections to those helpers. Reading fills the nested section
 * objects that already exist instead of replacing them, so an IndividualSettings section is read
 * only when an instance is already attached.
 */
using Alvezo.Metadata.Utilities;
using PluginLoader;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Sdk.Utils;
using System.Reflection;
using System.Text.Json.Nodes;

namespace MeldaTro.Sdk;

public abstract class PluginJsonSettingsBase
{
    public virtual JsonObject GetJsonObject()
    {
        return GetJsonObject(this);
    }

    public virtual void ReadJsonObject(JsonObject jsonObj)
    {
        ReadJsonObject(this, jsonObj);
    }

    /// <summary>
    /// Makes a JsonObject by serializing the object to text and parsing that text back. If parsing
    /// yields null, an empty object is returned instead, so callers never get null.
    /// </summary>
    public static JsonObject GetJsonObject<T>(T obj) where T : class
    {
        var json = PluginCommandHelper.SerializeObject(obj);

        JsonObject? jsonObj = PluginCommandHelper.DeserializeObject<JsonObject>(json);

        if (jsonObj == null)
            jsonObj = new JsonObject();

        return jsonObj;
    }

    /// <summary>
    /// Deserializes the JSON into a fresh instance of the object's runtime type. It then copies
    /// every public property from that instance onto objToFill, so each property is overwritten,
    /// including ones the JSON did not contain.
    /// </summary>
    public static void ReadJsonObject<T>(T objToFill, JsonObject jsonObj) where T : class
    {
        var json = PluginCommandHelper.SerializeObject(jsonObj);

        var objFromJson = PluginCommandHelper.DeserializeObject(objToFill.GetType(), json);

        foreach (PropertyInfo prop in objToFill.GetType().GetProperties())
        {
            prop.SetValue(objToFill, prop.GetValue(objFromJson));
        }
    }
}

public abstract class IndividualPluginSettingsBase : PluginJsonSettingsBase, IBaseIndividualPluginSettings { }
public abstract class IndividualChannelSettingsBase : PluginJsonSettingsBase, IBaseIndividualChannelSettings { }

public class BaseDeviceSettings
{
    public bool Active { get; set; } = true;
    public string ServerInfo { get; set; } = string.Empty;
    public IndividualPluginSettingsBase? IndividualSettings { get; set; } = null!;
    public BaseConnectionSettings ConnectionSettings { get; set; } = new BaseConnectionSettings();
    public BaseRTSPSettings RTSPSettings { get; set; } = new BaseRTSPSettings();

    public virtual JsonObject GetJsonObject()
    {
        var jsonObj = new JsonObject
        {
            ["Active"] = Active,
            ["ServerInfo"] = ServerInfo,
            ["ConnectionSettings"] = ConnectionSettings.GetJsonObject(),
            ["RTSPSettings"] = RTSPSettings.GetJsonObject(),
        };

        // The key is left out when there is no individual section, so the output only carries
        // sections that exist.
        if (IndividualSettings != null)
            jsonObj.Add("IndividualSettings", IndividualSettings.GetJsonObject());

        return jsonObj;
    }

    public virtual void ReadJsonObject(JsonObject jsonObj)
    {
        // A missing or null key keeps the current value rather than resetting it.
        Active = jsonObj["Active"]?.GetValue<bool>() ?? Active;
        ServerInfo = jsonObj["ServerInfo"]?.GetValue<string>() ?? ServerInfo;

        if (jsonObj["ConnectionSettings"] is JsonObject csettings)
            ConnectionSettings.ReadJsonObject(csettings);

        if (jsonObj["RTSPSettings"] is JsonObject rtspsettings)
            RTSPSettings.ReadJsonObject(rtspsettings);

        // JSON never creates this section. It is filled only if an instance was assigned
        // beforehand, which PluginSettings does when it constructs settings with an individual
        // type.
        if (jsonObj["IndividualSettings"] is JsonObject individualSettings)
            IndividualSettings?.ReadJsonObject(individualSettings);
    }
}

public class StreamSettings : PluginJsonSettingsBase, IStreamSettings
{
    public bool ConstantBitRate { get; set; } = false;
    public int GopSize { get; set; } = 15;
    public int BitRate { get; set; } = 4000;
    public PluginVideoCodec VideoCodec { get; set; } = PluginVideoCodec.H265;
    public PluginProtocolFormat ProtocolFormat { get; set; }
}

public class BaseChannelSettings
{
    public Guid ImageModuleId { get; set; } = Guid.Empty;
    public int HeadId { get; set; } = 0;
    public IndividualChannelSettingsBase IndividualSettings { get; set; } = null!;

    public StreamSettings StorageStreamSettings { get; set; } = new StreamSettings();

    public StreamSettings LiveStreamSettings { get; set; } = new StreamSettings();

    public BaseDSSSettings DSSSettings { get; set; } = new BaseDSSSettings();

    public ObjectTrackerConfig ObjectTrackerConfig { get; set; } = new ObjectTrackerConfig();

    public int MDAppenderMaxDelay { get; set; } = 500;

    public int MDAppenderTTL { get; set; } = 1000;

    public PluginMergeBehaviour MergeBehaviour { get; set; }

    public PluginStreamingBehaviour StreamingBehaviour { get; set; }

    public virtual JsonObject GetJsonObject()
    {
        var jsonObj = new JsonObject();

        jsonObj.Add("ImageModuleId", ImageModuleId);
        jsonObj.Add("HeadId", HeadId);
        jsonObj.Add("DSSSettings", DSSSettings.GetJsonObject());
        jsonObj.Add("ObjectTrackerConfig", PluginJsonSettingsBase.GetJsonObject(ObjectTrackerConfig));
        jsonObj.Add("StorageStreamSettings", StorageStreamSettings.GetJsonObject());
        jsonObj.Add("LiveStreamSettings", LiveStreamSettings.GetJsonObject());

        if (IndividualSettings != null)
            jsonObj.Add("IndividualSettings", IndividualSettings.GetJsonObject());

        // Enums are stored as plain integers and cast back when read.
        jsonObj.Add("MergeBehaviour", (int)MergeBehaviour);
        jsonObj.Add("StreamingBehaviour", (int)StreamingBehaviour);
        jsonObj.Add("MDAppenderMaxDelay", MDAppenderMaxDelay);
        jsonObj.Add("MDAppenderTTL", MDAppenderTTL);

        return jsonObj;
    }

    public virtual void ReadJsonObject(JsonObject jsonObj)
    {
        // Unlike the device settings, a missing ImageModuleId or HeadId resets the field to
        // Guid.Empty or 0 instead of keeping its current value.
        ImageModuleId = jsonObj["ImageModuleId"]?.GetValue<Guid>() ?? Guid.Empty;
        HeadId = jsonObj["HeadId"]?.GetValue<int>() ?? 0;
        
        if (jsonObj["DSSSettings"] is JsonObject dssSettingsObj)
            DSSSettings.ReadJsonObject(dssSettingsObj);

        // Renumbers the requested streams by pixel area, largest first, with keys 0, 1, 2 and so
        // on; the original keys are discarded. For example, 640x480 (307200) at key 0 and
        // 1920x1080 (2073600) at key 1 become 1920x1080 at 0 and 640x480 at 1. Equal areas keep
        // their enumeration order because OrderByDescending is stable. This also runs when the
        // JSON has no DSSSettings, re-sorting the current streams.
        uint dssIndex = 0;
        DSSSettings.RequestedStreams = DSSSettings.RequestedStreams.Values
            .OrderByDescending(x => x.Resolution.Width * x.Resolution.Height)
            .ToDictionary(k => dssIndex++, v => v);

        if (jsonObj["IndividualSettings"] is JsonObject individualSettings)
            IndividualSettings?.ReadJsonObject(individualSettings);

        // A missing value becomes enum value 0, not the current value.
        MergeBehaviour = (PluginMergeBehaviour)(jsonObj["MergeBehaviour"]?.GetValue<int>() ?? 0);
        StreamingBehaviour = (PluginStreamingBehaviour)(jsonObj["StreamingBehaviour"]?.GetValue<int>() ?? 0);

        if (jsonObj["StorageStreamSettings"] is JsonObject storageStreamSettingsObj)
            StorageStreamSettings.ReadJsonObject(storageStreamSettingsObj);

        if (jsonObj["LiveStreamSettings"] is JsonObject liveStreamSettingsObj)
            LiveStreamSettings.ReadJsonObject(liveStreamSettingsObj);

        // Read through the static generic helper, which overwrites every public property of the
        // existing tracker config.
        if (jsonObj["ObjectTrackerConfig"] is JsonObject markedScenesDetectorSettingsObj)
           PluginJsonSettingsBase.ReadJsonObject(ObjectTrackerConfig, markedScenesDetectorSettingsObj);

        // Like the device fields, these keep their current values when the key is absent.
        MDAppenderMaxDelay = jsonObj["MDAppenderMaxDelay"]?.GetValue<int>() ?? MDAppenderMaxDelay;
        MDAppenderTTL = jsonObj["MDAppenderTTL"]?.GetValue<int>() ?? MDAppenderTTL;
    }
}

public class BaseConnectionSettings : PluginJsonSettingsBase
{
    public string Host { get; set; } = "";
    public uint Port { get; set; } = 80;
    public bool UseHTTPS { get; set; } = false;
    public uint HTTPSPort { get; set; } = 443;
    public uint RTSPPort { get; set; } = 554;
    public string User { get; set; } = "";
    public string PassEnc { get; set; } = "";
    public bool KeepAlive { get; set; } = true;
    public bool HTTPV11 { get; set; } = true;
    public bool AllowNoCertificate { get; set; } = true;
}

public class BaseRTSPSettings : PluginJsonSettingsBase
{
    public uint RTSPSubPort { get; set; } = 0;
    public uint ReconnectTime { get; set; } = 30000;
    public uint KeepAliveValue1 { get; set; } = 1500;
    public uint KeepAliveValue2 { get; set; } = 500;
    public uint TimeOut { get; set; } = 10000;
    public bool RtspKeepAliveParameterWillBeForced { get; set; } = true;
    public bool RtspKeepAliveSetParameterPrefered { get; set; } = true;
}

public class BaseDSSSettings : PluginJsonSettingsBase
{
    /// <summary>
    /// Keys are positions in descending resolution order, reassigned each time channel settings are
    /// read.
    /// </summary>
    public Dictionary<uint, DSSStreamParams> RequestedStreams { get; set; } = [];
}
