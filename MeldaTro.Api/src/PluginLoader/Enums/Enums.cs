namespace PluginLoader.Enums;

#region Enums
/// <summary>Holder for enum DayNightMode.</summary>
/// <remarks>
/// See protobuf enum name DayNightMode for more documentation
/// </remarks>
public enum DayNightMode
{
    /// <summary>See protobuf enum value DAY for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("DAY")]
    Day = 0,

    /// <summary>See protobuf enum value NIGHT for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("NIGHT")]
    Night = 1,

    /// <summary>See protobuf enum value AUTO for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("AUTO")]
    Auto = 2
}

/// <summary>Holder for enum DigitalInputState.</summary>
/// <remarks>
/// See protobuf enum name DigitalInputState for more documentation
/// </remarks>
public enum DigitalInputState
{
    /// <summary>See protobuf enum value LOW for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("LOW")]
    Low = 0,

    /// <summary>See protobuf enum value TERMINATED for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("TERMINATED")]
    Terminated = 1,

    /// <summary>See protobuf enum value HIGH for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("HIGH")]
    High = 2,

    /// <summary>See protobuf enum value UNKNOWN_INPUT_STATE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN_INPUT_STATE")]
    UnknownInputState = 1023,
    // Names the gateway (RemotePluginGateway) uses; aliases are left out of JSON (PreferredAlias = false).
    [Google.Protobuf.Reflection.OriginalNameAttribute("INACTIVE", PreferredAlias = false)] Inactive = 0,
    [Google.Protobuf.Reflection.OriginalNameAttribute("NOSIGNAL", PreferredAlias = false)] NoSignal = 1,
    [Google.Protobuf.Reflection.OriginalNameAttribute("ACTIVE", PreferredAlias = false)] Active = 2,
}

/// <summary>Holder for enum DigitalOutputState.</summary>
/// <remarks>
/// See protobuf enum name DigitalOutputState for more documentation
/// </remarks>
public enum DigitalOutputState
{
    /// <summary>See protobuf enum value OPEN for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("OPEN")]
    Open = 0,

    /// <summary>See protobuf enum value CLOSE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("CLOSE")]
    Close = 1,

    /// <summary>See protobuf enum value TOGGLE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("TOGGLE")]
    Toggle = 2,

    /// <summary>See protobuf enum value UNKNOWN_OUTPUT_STATE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN_OUTPUT_STATE")]
    UnknownOutputState = 1023
}

/// <summary>Holder for enum FrameType.</summary>
/// <remarks>
/// See protobuf enum name FrameType for more documentation
/// </remarks>
public enum FrameType
{
    /// <summary>See protobuf enum value I for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("I")]
    I = 0,

    /// <summary>See protobuf enum value P for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("P")]
    P = 1,

    /// <summary>See protobuf enum value B for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("B")]
    B = 2,

    /// <summary>See protobuf enum value RESERVED_3 for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("RESERVED_3")]
    Reserved3 = 3,

    /// <summary>See protobuf enum value RESERVED_4 for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("RESERVED_4")]
    Reserved4 = 4,

    /// <summary>See protobuf enum value UNKNOWN for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN")]
    Unknown = 5,

    /// <summary>See protobuf enum value RESERVED_6 for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("RESERVED_6")]
    Reserved6 = 6
}

/// <summary>Holder for enum FunctionKeyType.</summary>
/// <remarks>
/// See protobuf enum name FunctionKeyType for more documentation
/// </remarks>
public enum FunctionKeyType
{
    /// <summary>See protobuf enum value LIGHT_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("LIGHT_ON_OFF")]
    LightOnOff = 0,

    /// <summary>See protobuf enum value WASH_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("WASH_ON_OFF")]
    WashOnOff = 1,

    /// <summary>See protobuf enum value PUMP_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("PUMP_ON_OFF")]
    PumpOnOff = 2,

    /// <summary>See protobuf enum value OSD_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("OSD_ON_OFF")]
    OsdOnOff = 3,

    /// <summary>See protobuf enum value MANUAL_IRIS_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("MANUAL_IRIS_ON_OFF")]
    ManualIrisOnOff = 4,

    /// <summary>See protobuf enum value AUTO_FOCUS_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("AUTO_FOCUS_ON_OFF")]
    AutoFocusOnOff = 5,

    /// <summary>See protobuf enum value SPECIAL_FUNCTION for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("SPECIAL_FUNCTION")]
    SpecialFunction = 6,

    /// <summary>See protobuf enum value CAMERA_ON_OFF for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_ON_OFF")]
    CameraOnOff = 7,

    /// <summary>See protobuf enum value UNKNOWN_KEY_TYPE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN_KEY_TYPE")]
    UnknownKeyType = 1023,
    // Names the gateway (MeldaTro.Gateway.SelroLix) uses; aliases are left out of JSON (PreferredAlias = false).
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_LIGHT", PreferredAlias = false)] CameraLight = LightOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_WASH", PreferredAlias = false)] CameraWash = WashOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_PUMP", PreferredAlias = false)] CameraPump = PumpOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_TEXT", PreferredAlias = false)] CameraText = OsdOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_MANUAL_IRIS", PreferredAlias = false)] CameraManualIris = ManualIrisOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("AUTO_FOCUS", PreferredAlias = false)] AutoFocus = AutoFocusOnOff,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_SPEC_FUNC", PreferredAlias = false)] CameraSpecFunc = SpecialFunction,
    [Google.Protobuf.Reflection.OriginalNameAttribute("CAMERA_ON", PreferredAlias = false)] CameraOn = CameraOnOff,
}

/// <summary>Holder for enum ImageCodecType.</summary>
/// <remarks>
/// See protobuf enum name ImageCodecType for more documentation
/// </remarks>
public enum ImageCodecType
{
    /// <summary>See protobuf enum value JPG for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("JPG")]
    Jpg = 0,

    /// <summary>See protobuf enum value H264 for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("H264")]
    H264 = 1,

    /// <summary>See protobuf enum value H265 for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("H265")]
    H265 = 2,

    /// <summary>See protobuf enum value RAW for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("RAW")]
    Raw = 1023,
    // Names the gateway (RemotePluginGateway) uses; aliases are left out of JSON (PreferredAlias = false).
    [Google.Protobuf.Reflection.OriginalNameAttribute("JPEG", PreferredAlias = false)] Jpeg = 0,
    [Google.Protobuf.Reflection.OriginalNameAttribute("MPEG4")] Mpeg4 = 3,
    [Google.Protobuf.Reflection.OriginalNameAttribute("ICT_COPY")] IctCopy = 4,
}

/// <summary>Holder for enum PluginCategory.</summary>
/// <remarks>
/// See protobuf enum name PluginCategory for more documentation
/// </remarks>
public enum PluginCategory
{
    /// <summary>
    /// OriginalNameAttribute keeps the protobuf spelling of each value. The C# names are only the
    /// generated forms, for example "pcIPCameraPlugin" becomes PcIpcameraPlugin. Renaming a C#
    /// member does not change the wire name, but renaming or renumbering a value breaks peers that
    /// use the old one.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("pcPlugin")]
    PcPlugin = 0,

    /// <summary>
    /// The value 1 is fixed on the wire. Serialized data and peers rely on the numbering, so it
    /// must not change.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("pcIPCameraPlugin")]
    PcIpcameraPlugin = 1,

    /// <summary>
    /// The value 2 is fixed on the wire in the same way.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("pcInterfacePlugin")]
    PcInterfacePlugin = 2,

    /// <summary>
    /// The value 3 is fixed on the wire in the same way.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("pcHardwarePlugin")]
    PcHardwarePlugin = 3,

    /// <summary>
    /// The value 4 is fixed on the wire in the same way.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("pcRemotePlugin")]
    PcRemotePlugin = 4,

    /// <summary>
    /// int.MaxValue is the largest 32-bit enum value and sits far from the real categories. Do not
    /// treat it as a category when iterating or switching over the values.
    /// </summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("dummy_PluginCategory")]
    DummyPluginCategory = int.MaxValue
}

/// <summary>Holder for enum RequestMethod.</summary>
/// <remarks>
/// See protobuf enum name RequestMethod for more documentation
/// </remarks>
public enum RequestMethod
{
    /// <summary>See protobuf enum value GET for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("GET")]
    Get = 0,

    /// <summary>See protobuf enum value POST for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("POST")]
    Post = 1,

    /// <summary>See protobuf enum value PUT for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("PUT")]
    Put = 2,

    /// <summary>See protobuf enum value DELETE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("DELETE")]
    Delete = 3
}

/// <summary>Holder for enum SettingsSection.</summary>
/// <remarks>
/// See protobuf enum name SettingsSection for more documentation
/// </remarks>
public enum SettingsSection
{
    /// <summary>See protobuf enum value CONNECTION_SETTINGS for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("CONNECTION_SETTINGS")]
    ConnectionSettings = 0
}

/// <summary>Holder for enum StreamSelectionBehaviour.</summary>
/// <remarks>
/// See protobuf enum name StreamSelectionBehaviour for more documentation
/// </remarks>
public enum StreamSelectionBehaviour
{
    /// <summary>Selects streams in this order of priority: default (if defined); lowest resolution (if defined, otherwise first stream received); highest resolution.</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("MIN_RESOLUTION")]
    MinResolution = 0,

    /// <summary>Selects streams in this order of priority: default (if defined); highest resolution (if defined, otherwise first stream received); lowest resolution.</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("MAX_RESOLUTION")]
    MaxResolution = 1,

    /// <summary>Selects streams in this order of priority: lowest resolution (if defined, otherwise first stream received); highest resolution.</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("FORCE_MIN_RESOLUTION")]
    ForceMinResolution = 2,

    /// <summary>Selects streams in this order of priority: highest resolution (if defined, otherwise first stream received); lowest resolution.</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("FORCE_MAX_RESOLUTION")]
    ForceMaxResolution = 3,

    /// <summary>Selects streams in this order of priority: default resolution (if defined); default tag (if defined); resolution nearest to the requested one; first definition in metadata.</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("NEAREST_RESOLUTION")]
    NearestResolution = 4,

    // Names the SDK's stream selection (ImageModuleBase) uses.
    Default = 5, MatchingOrSmaller = 6, MatchingOrSmallerOrDefault = 7, SmallerOrMatching = 8, SmallerOrMatchingOrDefault = 9,
    // Name the bridge (MeldaTro.Gateway.SelroLix) uses.
    [Google.Protobuf.Reflection.OriginalNameAttribute("BY_SOCKET_DELEGATED_IP")] BySocketDelegatedIp = 10,
}

/// <summary>Holder for enum SyncState.</summary>
/// <remarks>
/// See protobuf enum name SyncState for more documentation
/// </remarks>
public enum SyncState
{
    /// <summary>See protobuf enum value UNKNOWN_SYNC_STATE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN_SYNC_STATE")]
    UnknownSyncState = 0,

    /// <summary>See protobuf enum value DETECTED for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("DETECTED")]
    Detected = 1,

    /// <summary>See protobuf enum value FAILED for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("FAILED")]
    Failed = 2,
    // Names the gateway (RemotePluginGateway) uses; aliases are left out of JSON (PreferredAlias = false).
    [Google.Protobuf.Reflection.OriginalNameAttribute("UNKNOWN", PreferredAlias = false)] Unknown = 0,
    [Google.Protobuf.Reflection.OriginalNameAttribute("IN_SYNC", PreferredAlias = false)] InSync = 1,
    [Google.Protobuf.Reflection.OriginalNameAttribute("ERROR_SYNC", PreferredAlias = false)] ErrorSync = 2,
    [Google.Protobuf.Reflection.OriginalNameAttribute("OUT_OF_SYNC")] OutOfSync = 3,
}

/// <summary>Holder for enum ZoomDirection.</summary>
/// <remarks>
/// See protobuf enum name ZoomDirection for more documentation
/// </remarks>
public enum ZoomDirection
{
    /// <summary>See protobuf enum value ZOOM_OUT for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("ZOOM_OUT")]
    ZoomOut = 0,

    /// <summary>See protobuf enum value ZOOM_IN for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("ZOOM_IN")]
    ZoomIn = 1,

    /// <summary>See protobuf enum value ZOOM_NONE for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("ZOOM_NONE")]
    ZoomNone = 2,
    // Names the gateway (MeldaTro.Gateway.SelroLix) uses; aliases are left out of JSON (PreferredAlias = false).
    [Google.Protobuf.Reflection.OriginalNameAttribute("OUT", PreferredAlias = false)] Out = ZoomOut,
    [Google.Protobuf.Reflection.OriginalNameAttribute("IN", PreferredAlias = false)] In = ZoomIn,
    [Google.Protobuf.Reflection.OriginalNameAttribute("STOP", PreferredAlias = false)] Stop = ZoomNone,
}
#endregion
