namespace Alvezo.Apis.RemotePluginManagement
{
    using System = global::System;

    /// <summary>
    /// Enum including the camera connection status
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public enum CameraConnectionStatusDto
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Success")]
        Success = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"SuccessButUnknownHeads")]
        SuccessButUnknownHeads = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"FeedbackNotSupported")]
        FeedbackNotSupported = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"NotReachable")]
        NotReachable = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidCredentials")]
        InvalidCredentials = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidCertificate")]
        InvalidCertificate = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"UnknownError")]
        UnknownError = 6,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public enum ErrorStatusDto
    {
        [System.Runtime.Serialization.EnumMember(Value = @"Default")]
        Default = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginLoaderNotFound")]
        PluginLoaderNotFound = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginNotFound")]
        PluginNotFound = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"NotAllPluginsFound")]
        NotAllPluginsFound = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"ModuleNotFound")]
        ModuleNotFound = 4,

        [System.Runtime.Serialization.EnumMember(Value = @"UnknownPluginType")]
        UnknownPluginType = 5,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginLimitExceeded")]
        PluginLimitExceeded = 6,

        [System.Runtime.Serialization.EnumMember(Value = @"ModuleLimitExceeded")]
        ModuleLimitExceeded = 7,

        [System.Runtime.Serialization.EnumMember(Value = @"SetupLockFailed")]
        SetupLockFailed = 8,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginCommandStatus")]
        PluginCommandStatus = 9,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidToken")]
        InvalidToken = 10,

        [System.Runtime.Serialization.EnumMember(Value = @"DuringRegistration")]
        DuringRegistration = 11,

        [System.Runtime.Serialization.EnumMember(Value = @"Timeout")]
        Timeout = 12,

        [System.Runtime.Serialization.EnumMember(Value = @"Exception")]
        Exception = 13,

        [System.Runtime.Serialization.EnumMember(Value = @"MediaChannelNotFound")]
        MediaChannelNotFound = 14,

        [System.Runtime.Serialization.EnumMember(Value = @"NotAllMediaChannelsFound")]
        NotAllMediaChannelsFound = 15,
    }
}
