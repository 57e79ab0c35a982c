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

        [System.Runtime.Serialization.EnumMember(Value = @"BadRequest")]
        BadRequest = 16,

        [System.Runtime.Serialization.EnumMember(Value = @"CannotCreatePluginLoader")]
        CannotCreatePluginLoader = 17,

        [System.Runtime.Serialization.EnumMember(Value = @"DomainNotFound")]
        DomainNotFound = 18,

        [System.Runtime.Serialization.EnumMember(Value = @"DomainOffline")]
        DomainOffline = 19,

        [System.Runtime.Serialization.EnumMember(Value = @"InvalidRequest")]
        InvalidRequest = 20,

        [System.Runtime.Serialization.EnumMember(Value = @"ModuleLimitExceededError")]
        ModuleLimitExceededError = 21,

        [System.Runtime.Serialization.EnumMember(Value = @"ModuleTypeNotSupported")]
        ModuleTypeNotSupported = 22,

        [System.Runtime.Serialization.EnumMember(Value = @"NodeNotFound")]
        NodeNotFound = 23,

        [System.Runtime.Serialization.EnumMember(Value = @"None")]
        None = 24,

        [System.Runtime.Serialization.EnumMember(Value = @"NotFoundError")]
        NotFoundError = 25,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginLoaderNotConnected")]
        PluginLoaderNotConnected = 26,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginLoaderNotFoundError")]
        PluginLoaderNotFoundError = 27,

        [System.Runtime.Serialization.EnumMember(Value = @"PluginNotFoundError")]
        PluginNotFoundError = 28,

        [System.Runtime.Serialization.EnumMember(Value = @"RepositoryUnavailable")]
        RepositoryUnavailable = 29,

        [System.Runtime.Serialization.EnumMember(Value = @"RootNodeNotExisting")]
        RootNodeNotExisting = 30,

        [System.Runtime.Serialization.EnumMember(Value = @"SetupIsInUse")]
        SetupIsInUse = 31,

        [System.Runtime.Serialization.EnumMember(Value = @"StartupCommandFailed")]
        StartupCommandFailed = 32,

        [System.Runtime.Serialization.EnumMember(Value = @"SystemError")]
        SystemError = 33,

        [System.Runtime.Serialization.EnumMember(Value = @"TheSpecifiedValidOrRequiredResourceWasNotFound")]
        TheSpecifiedValidOrRequiredResourceWasNotFound = 34,

        [System.Runtime.Serialization.EnumMember(Value = @"NOTFOUND")]
        NOTFOUND = 35,

        [System.Runtime.Serialization.EnumMember(Value = @"OVERFLOW")]
        OVERFLOW = 36,

        [System.Runtime.Serialization.EnumMember(Value = @"UNAVAILABLE")]
        UNAVAILABLE = 37,

        [System.Runtime.Serialization.EnumMember(Value = @"UNKNOWN")]
        UNKNOWN = 38,

        [System.Runtime.Serialization.EnumMember(Value = @"instances_for_plugin_exceeded")]
        instances_for_plugin_exceeded = 39,

        [System.Runtime.Serialization.EnumMember(Value = @"pluginLoadGuid_not_found")]
        pluginLoadGuid_not_found = 40,

        [System.Runtime.Serialization.EnumMember(Value = @"plugin_info_req_timeout")]
        plugin_info_req_timeout = 41,

        [System.Runtime.Serialization.EnumMember(Value = @"plugin_loader_not_connected")]
        plugin_loader_not_connected = 42,

        [System.Runtime.Serialization.EnumMember(Value = @"plugin_with_id_not_found")]
        plugin_with_id_not_found = 43,

        [System.Runtime.Serialization.EnumMember(Value = @"validation_failed")]
        validation_failed = 44,
    }
}
