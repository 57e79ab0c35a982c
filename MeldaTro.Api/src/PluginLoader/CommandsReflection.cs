#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PluginLoader {

  /// <summary>Holder for reflection information generated from the plugin command messages.</summary>
  public static class CommandsReflection {

    #region Descriptor
    /// <summary>File descriptor for the plugin command messages.</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor, so the value is already built by the time
      // this getter body runs. If that constructor threw, for example on bad Base64 or a failing
      // dependency, each access raises a TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written exactly once, inside the static constructor, and never reassigned; all reads go
    /// through the Descriptor property.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this static constructor once, before the first use of any static member of
    /// the class, and blocks other threads until it finishes. That is why Descriptor needs no lazy
    /// check or locking of its own. The work is done eagerly in a single step rather than per call.
    /// </summary>
    static CommandsReflection() {
      // Each fragment is a slice of one Base64 text, and string.Concat rejoins them in order
      // before decoding. Decoding the pieces one at a time would break wherever a slice boundary
      // does not fall on a four-character group, and any reordering would corrupt the bytes.
      // Convert.FromBase64String throws a FormatException on malformed input, and that surfaces
      // through Descriptor as a type initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtQbHVnaW5Mb2FkZXIvQ29tbWFuZHMucHJvdG8SDFBsdWdpbkxvYWRlchoY",
            "UGx1Z2luTG9hZGVyL1R5cGVzLnByb3RvGh5QbHVnaW5Mb2FkZXIvRW51bXMv",
            "RW51bXMucHJvdG8aIVBsdWdpbkxvYWRlci9QbHVnaW5Db21tYW5kcy5wcm90",
            "bxohUGx1Z2luTG9hZGVyL01vZHVsZUNvbW1hbmRzLnByb3RvGjNQbHVnaW5M",
            "b2FkZXIvUGx1Z2lucy9QbHVnaW5JbnN0YW5jZURlc2NyaXB0b3IucHJvdG8a",
            "IVBsdWdpbkxvYWRlci9DYW1lcmFGZWVkYmFjay5wcm90bxogUGx1Z2luTG9h",
            "ZGVyL1BsdWdpbk1lc3NhZ2UucHJvdG8aF21vZGVscy9wcmltaXRpdmVzLnBy",
            "b3RvGhptb2RlbHMvaW5zdGFuY2VfaW5mby5wcm90bxogbW9kZWxzL2NvbmZp",
            "Zy9QbHVnaW5Db25maWcucHJvdG8aKm1vZGVscy9QbHVnaW5Mb2FkZXIvUmVt",
            "b3RlUGx1Z2luSW5mby5wcm90bxoYbW9kZWxzL2RhdGFfc3RyZWFtLnByb3Rv",
            "GiNQbHVnaW5sb2FkZXIvRXh0ZW5zaW9uU2NoZW1hcy5wcm90byKOCgoUUGx1",
            "Z2luQ29tbWFuZFdyYXBwZXISHgoIaW5zdGFuY2UYASABKAsyDC5tb2RlbHMu",
            "VXVpZBIfCgljbGllbnRfaWQYAiABKAsyDC5tb2RlbHMuVXVpZBISCgptZXNz",
            "YWdlX2lkGAMgASgNEhAKCHRyYWNlX2lkGAUgASgJEhMKC3RyYWNlX3N0YXRl",
            "GAYgASgJEkYKF2NsaWVudF9hdmFpbGFibGVfcGFyYW1zGAggASgLMiMuUGx1",
            "Z2luTG9hZGVyLkNsaWVudEF2YWlsYWJsZVBhcmFtc0gAEkgKFHBsdWdpbl9j",
            "cmVhdGVfcGFyYW1zGAogASgLMiguUGx1Z2luTG9hZGVyLkNyZWF0ZVBsdWdp",
            "bkluc3RhbmNlUGFyYW1zSAASQgoVcGx1Z2luX2NvbW1hbmRfcGFyYW1zGAsg",
            "ASgLMiEuUGx1Z2luTG9hZGVyLlBsdWdpbkNvbW1hbmRQYXJhbXNIABJGChJw",
            "bHVnaW5fbGlzdF9wYXJhbXMYDCABKAsyKC5QbHVnaW5Mb2FkZXIuRW51bWVy",
            "YXRlUGx1Z2luVHlwZXNQYXJhbXNIABJUChxwbHVnaW5fbGlzdF9pbnN0YW5j",
            "ZXNfcGFyYW1zGA0gASgLMiwuUGx1Z2luTG9hZGVyLkVudW1lcmF0ZVBsdWdp",
            "bkluc3RhbmNlc1BhcmFtc0gAEkgKFHBsdWdpbl9yZW1vdmVfcGFyYW1zGA4g",
            "ASgLMiguUGx1Z2luTG9hZGVyLlJlbW92ZVBsdWdpbkluc3RhbmNlUGFyYW1z",
            "SAASQAoUcGx1Z2luc19yZXNldF9wYXJhbXMYDyABKAsyIC5QbHVnaW5Mb2Fk",
            "ZXIuUmVzZXRQbHVnaW5zUGFyYW1zSAASQAoUbW9kdWxlX2NyZWF0ZV9wYXJh",
            "bXMYFCABKAsyIC5QbHVnaW5Mb2FkZXIuQ3JlYXRlTW9kdWxlUGFyYW1zSAAS",
            "QAoUbW9kdWxlX3JlbW92ZV9wYXJhbXMYFSABKAsyIC5QbHVnaW5Mb2FkZXIu",
            "UmVtb3ZlTW9kdWxlUGFyYW1zSAASQgoVbW9kdWxlX2NvbW1hbmRfcGFyYW1z",
            "GBYgASgLMiEuUGx1Z2luTG9hZGVyLk1vZHVsZUNvbW1hbmRQYXJhbXNIABJC",
            "ChJtb2R1bGVfbGlzdF9wYXJhbXMYFyABKAsyJC5QbHVnaW5Mb2FkZXIuR2V0",
            "UGx1Z2luTW9kdWxlc1BhcmFtc0gAEj8KEnB1YmxpY19maWxlX3BhcmFtcxgY",
            "IAEoCzIhLlBsdWdpbkxvYWRlci5HZXRQdWJsaWNGaWxlUGFyYW1zSAASSAoY",
            "dmFsaWRhdGVfc2V0dGluZ3NfcGFyYW1zGB4gASgLMiQuUGx1Z2luTG9hZGVy",
            "LlZhbGlkYXRlU2V0dGluZ3NQYXJhbXNIABI1Cg5wbHVnaW5fbWVzc2FnZRgf",
            "IAEoCzIbLlBsdWdpbkxvYWRlci5QbHVnaW5NZXNzYWdlSAASMwoNY29uZmln",
            "X3BhcmFtcxggIAEoCzIaLlBsdWdpbkxvYWRlci5Db25maWdQYXJhbXNIABJC",
            "ChVhdXRvX2NvbmZpZ3VyZV9wYXJhbXMYISABKAsyIS5QbHVnaW5Mb2FkZXIu",
            "QXV0b0NvbmZpZ3VyZVBhcmFtc0gAQhMKEWdlbmVyaWNfcGFyYW1ldGVySgQI",
            "BBAFSgQICRAKUhJhcGlfY29tbWFuZF9wYXJhbXMishAKGFBsdWdpbkNvbW1h",
            "bmRSZXR1cm5WYWx1ZRJKCgZzdGF0dXMYASABKA4yOi5QbHVnaW5Mb2FkZXIu",
            "UGx1Z2luQ29tbWFuZFJldHVyblZhbHVlLlBsdWdpbkNvbW1hbmRTdGF0dXMS",
            "FAoMaW5mb19tZXNzYWdlGAIgASgJEhIKCm1lc3NhZ2VfaWQYAyABKA0SHQoT",
            "cmV0dXJuX3ZhbHVlX3N0cmluZxgEIAEoCUgAEikKEXJldHVybl92YWx1ZV9n",
            "dWlkGAUgASgLMgwubW9kZWxzLlV1aWRIABJRCh9yZXR1cm5fdmFsdWVfcmVt",
            "b3RlX3BsdWdpbl9pbmZvGAYgASgLMiYubW9kZWxzLnBsdWdpbl9sb2FkZXIu",
            "UmVtb3RlUGx1Z2luSW5mb0gAEkMKGHJldHVybl92YWx1ZV9saXN0X3N0cmlu",
            "ZxgHIAEoCzIfLlBsdWdpbkxvYWRlci5TdHJpbmdMaXN0V3JhcHBlckgAEj8K",
            "FnJldHVybl92YWx1ZV9saXN0X2d1aWQYCCABKAsyHS5QbHVnaW5Mb2FkZXIu",
            "R3VpZExpc3RXcmFwcGVySAASWQokcmV0dXJuX3ZhbHVlX2xpc3RfcmVtb3Rl",
            "X3BsdWdpbl9pbmZvGAkgASgLMikuUGx1Z2luTG9hZGVyLlJlbW90ZVBsdWdp",
            "bkluZm9MaXN0V3JhcHBlckgAEkgKG3JldHVybl92YWx1ZV9kaWN0X2d1aWRf",
            "dHlwZRgKIAEoCzIhLlBsdWdpbkxvYWRlci5HdWlkVHlwZURpY3RXcmFwcGVy",
            "SAASTAodcmV0dXJuX3ZhbHVlX2RpY3RfZ3VpZF9zdHJpbmcYCyABKAsyIy5Q",
            "bHVnaW5Mb2FkZXIuR3VpZFN0cmluZ0RpY3RXcmFwcGVySAASHgoUcmV0dXJu",
            "X3ZhbHVlX2Jvb2xlYW4YDCABKAhIABIcChJyZXR1cm5fdmFsdWVfYnl0ZXMY",
            "DSABKAxIABJJChhyZXR1cm5fdmFsdWVfaW5wdXRfc3RhdGUYDiABKA4yJS5Q",
            "bHVnaW5Mb2FkZXIuRW51bXMuRGlnaXRhbElucHV0U3RhdGVIABJLChlyZXR1",
            "cm5fdmFsdWVfb3V0cHV0X3N0YXRlGA8gASgOMiYuUGx1Z2luTG9hZGVyLkVu",
            "dW1zLkRpZ2l0YWxPdXRwdXRTdGF0ZUgAElcKI3JldHVybl92YWx1ZV9saXN0",
            "X2ltYWdlX3N0cmVhbV9pbmZvGBAgASgLMiguUGx1Z2luTG9hZGVyLkltYWdl",
            "U3RyZWFtSW5mb0xpc3RXcmFwcGVySAASUAojcmV0dXJuX3ZhbHVlX2dldF9w",
            "dWJsaWNfZmlsZV9yZXN1bHQYEiABKAsyIS5QbHVnaW5Mb2FkZXIuR2V0UHVi",
            "bGljRmlsZVJlc3VsdEgAEmEKJ3JldHVybl92YWx1ZV9wbHVnaW5faW5zdGFu",
            "Y2VfZGVzY3JpcHRvchgTIAEoCzIuLlBsdWdpbkxvYWRlci5QbHVnaW5zLlBs",
            "dWdpbkluc3RhbmNlRGVzY3JpcHRvckgAEk8KHHJldHVybl92YWx1ZV9jYW1l",
            "cmFfZmVlZGJhY2sYFCABKAsyJy5QbHVnaW5Mb2FkZXIuUmV0dXJuVmFsdWVD",
            "YW1lcmFGZWVkYmFja0gAEkIKG3JldHVybl92YWx1ZV9jb25maWdfdXBkYXRl",
            "ZBgVIAEoCzIbLlBsdWdpbkxvYWRlci5Db25maWdVcGRhdGVkSAASSQoccmV0",
            "dXJuX2F1dG9fY29uZmlndXJlX3Jlc3VsdBgWIAEoCzIhLlBsdWdpbkxvYWRl",
            "ci5BdXRvQ29uZmlndXJlUmVzdWx0SAASHQoTcmV0dXJuX3ZhbHVlX3VpbnQz",
            "MhgXIAEoDUgAEmMKLXJldHVybl92YWx1ZV9yZXF1ZXN0X21vZHVsZV9kYXRh",
            "X3N0cmVhbV9yZXBseRgYIAEoCzIqLlBsdWdpbkxvYWRlci5SZXF1ZXN0TW9k",
            "dWxlRGF0YVN0cmVhbVJlcGx5SAASTwoicmV0dXJuX3ZhbHVlX2dldF9leHRl",
            "bnNpb25fc2NoZW1hcxgZIAEoCzIhLlBsdWdpbkxvYWRlci5FeHRlbnNpb25T",
            "Y2hlbWFMaXN0SAAisAMKE1BsdWdpbkNvbW1hbmRTdGF0dXMSCwoHU1VDQ0VT",
            "UxAAEhgKFFVOS05PV05fUkVUVVJOX1ZBTFVFEAESEwoPVU5LTk9XTl9DT01N",
            "QU5EEAISHQoZUExVR0lOX0lOU1RBTkNFX05PVF9GT1VORBADEh0KGU1PRFVM",
            "RV9JTlNUQU5DRV9OT1RfRk9VTkQQBBIXChNNT0RVTEVfVFlQRV9JTlZBTElE",
            "EAUSFwoTU0VSSUFMSVpBVElPTl9FUlJPUhAGEhIKDklOVEVSTkFMX0VSUk9S",
            "EAcSEwoPTUlTU0lOR19IQU5ETEVSEAgSGQoVSU5WQUxJRF9DT01NQU5EX1ZB",
            "TFVFEAkSEAoMR1JQQ19USU1FT1VUEAoSGwoXR1JQQ19TRVJWRVJfVU5BVkFJ",
            "TEFCTEUQCxIbChdJTlNUQU5DRV9BTFJFQURZX0VYSVNUUxAMEg4KCk5PX0NP",
            "TlRFTlQQDRIXChNEVVJJTkdfUkVHSVNUUkFUSU9OEA4SGwoXUExVR0lOX0xP",
            "QURFUl9OT1RfRk9VTkQQDxIXChNVTktOT1dOX1BMVUdJTl9UWVBFEBBCCQoH",
            "Y29udGVudEoECBEQElItcmV0dXJuX3ZhbHVlX2dldF9oYXJkd2FyZV9pbmZv",
            "X2NvbW1hbmRfcmVzdWx0InEKHFJlcXVlc3RNb2R1bGVEYXRhU3RyZWFtUmVw",
            "bHkSDwoHY2hhbm5lbBgBIAEoDRJAChJpbml0aWFsX3BhcmFtZXRlcnMYAiAB",
            "KAsyJC5tb2RlbHMuZGF0YV9zdHJlYW0uU3RyZWFtUGFyYW1ldGVycyJBCg1D",
            "b25maWdVcGRhdGVkEjAKEHBsdWdpbl9pbnN0YW5jZXMYASADKAsyFi5tb2Rl",
            "bHMuUGx1Z2luSW5zdGFuY2UiFwoVQ2xpZW50QXZhaWxhYmxlUGFyYW1zImAK",
            "GkNyZWF0ZVBsdWdpbkluc3RhbmNlUGFyYW1zEhMKC3BsdWdpbl9uYW1lGAEg",
            "ASgJEgwKBGpzb24YAiABKAkSHwoJcGx1Z2luX2lkGAMgASgLMgwubW9kZWxz",
            "LlV1aWQiLwoaRW51bWVyYXRlUGx1Z2luVHlwZXNQYXJhbXMSEQoJbmFtZV9v",
            "bmx5GAEgASgIIiAKHkVudW1lcmF0ZVBsdWdpbkluc3RhbmNlc1BhcmFtcyI9",
            "ChpSZW1vdmVQbHVnaW5JbnN0YW5jZVBhcmFtcxIfCglwbHVnaW5faWQYASAB",
            "KAsyDC5tb2RlbHMuVXVpZCIUChJSZXNldFBsdWdpbnNQYXJhbXMihwEKEkNy",
            "ZWF0ZU1vZHVsZVBhcmFtcxIkCgttb2R1bGVfdHlwZRgBIAEoCzIPLm1vZGVs",
            "cy5OZXRUeXBlEh8KCW1vZHVsZV9pZBgCIAEoCzIMLm1vZGVscy5VdWlkEioK",
            "FHN1Ym1vZHVsZV9yZWZlcmVuY2VzGAMgAygLMgwubW9kZWxzLlV1aWQiNQoS",
            "UmVtb3ZlTW9kdWxlUGFyYW1zEh8KCW1vZHVsZV9pZBgBIAEoCzIMLm1vZGVs",
            "cy5VdWlkIi0KFkdldFBsdWdpbk1vZHVsZXNQYXJhbXMSEwoLbW9kdWxlX3R5",
            "cGUYASABKAkiIwoTR2V0UHVibGljRmlsZVBhcmFtcxIMCgRwYXRoGAEgASgJ",
            "IqcBChNHZXRQdWJsaWNGaWxlUmVzdWx0EkcKDmNhY2hlX3N0cmF0ZWd5GAEg",
            "ASgOMi8uUGx1Z2luTG9hZGVyLkdldFB1YmxpY0ZpbGVSZXN1bHQuQ2FjaGVT",
            "dHJhdGVneRIUCgxjYWNoZV9wYXJhbXMYAiABKAkSEAoIY29udGVudHMYAyAB",
            "KAwiHwoNQ2FjaGVTdHJhdGVneRIOCgpET05UX0NBQ0hFEAAiYQoMQ29uZmln",
            "UGFyYW1zEkAKFHVwZGF0ZV9jb25maWdfcGFyYW1zGAEgASgLMiAuUGx1Z2lu",
            "TG9hZGVyLlVwZGF0ZUNvbmZpZ1BhcmFtc0gAQg8KDWNvbmZpZ19wYXJhbXMi",
            "ZwoSVXBkYXRlQ29uZmlnUGFyYW1zEh4KCGNvbW1pdElkGAEgASgLMgwubW9k",
            "ZWxzLlV1aWQSMQoGY29uZmlnGAIgASgLMiEubW9kZWxzLmNvbmZpZy5QbHVn",
            "aW5Mb2FkZXJDb25maWciQgoTQXV0b0NvbmZpZ3VyZVBhcmFtcxIrCgZjb25m",
            "aWcYASABKAsyGy5tb2RlbHMuY29uZmlnLlBsdWdpbkNvbmZpZyLjAQoTQXV0",
            "b0NvbmZpZ3VyZVJlc3VsdBIzCg51cGRhdGVkX2NvbmZpZxgBIAEoCzIbLm1v",
            "ZGVscy5jb25maWcuUGx1Z2luQ29uZmlnEikKBmVycm9ycxgCIAMoCzIZLlBs",
            "dWdpbkxvYWRlci5Db25maWdFcnJvchI4CgZzdGF0dXMYAyABKA4yKC5QbHVn",
            "aW5Mb2FkZXIuQXV0b0NvbmZpZ3VyZVJlc3VsdC5TdGF0dXMiMgoGU3RhdHVz",
            "EhAKDE5vdFN1cHBvcnRlZBAAEgsKB1N1Y2Nlc3MQARIJCgVFcnJvchACIoMB",
            "CgtDb25maWdFcnJvchIPCgdtZXNzYWdlGAEgASgJEiAKGHBsdWdpbl9zZXR0",
            "aW5nc19sb2NhdGlvbhgCIAEoCRIfCgltb2R1bGVfaWQYAyABKAsyDC5tb2Rl",
            "bHMuVXVpZBIgChhtb2R1bGVfc2V0dGluZ3NfbG9jYXRpb24YBCABKAliBnBy",
            "b3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::PluginLoader.TypesReflection.Descriptor, global::PluginLoader.Enums.EnumsReflection.Descriptor, global::PluginLoader.PluginCommandsReflection.Descriptor, global::PluginLoader.ModuleCommandsReflection.Descriptor, global::PluginLoader.Plugins.PluginInstanceDescriptorReflection.Descriptor, global::PluginLoader.CameraFeedbackReflection.Descriptor, global::PluginLoader.PluginMessageReflection.Descriptor, global::Models.PrimitivesReflection.Descriptor, global::Models.InstanceInfoReflection.Descriptor, global::Models.Config.PluginConfigReflection.Descriptor, global::Models.PluginLoader.RemotePluginInfoReflection.Descriptor, global::Models.DataStream.DataStreamReflection.Descriptor, global::PluginLoader.ExtensionSchemasReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.PluginCommandWrapper), global::PluginLoader.PluginCommandWrapper.Parser, new[]{ "Instance", "ClientId", "MessageId", "TraceId", "TraceState", "ClientAvailableParams", "PluginCreateParams", "PluginCommandParams", "PluginListParams", "PluginListInstancesParams", "PluginRemoveParams", "PluginsResetParams", "ModuleCreateParams", "ModuleRemoveParams", "ModuleCommandParams", "ModuleListParams", "PublicFileParams", "ValidateSettingsParams", "PluginMessage", "ConfigParams", "AutoConfigureParams" }, new[]{ "GenericParameter" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.PluginCommandReturnValue), global::PluginLoader.PluginCommandReturnValue.Parser, new[]{ "Status", "InfoMessage", "MessageId", "ReturnValueString", "ReturnValueGuid", "ReturnValueRemotePluginInfo", "ReturnValueListString", "ReturnValueListGuid", "ReturnValueListRemotePluginInfo", "ReturnValueDictGuidType", "ReturnValueDictGuidString", "ReturnValueBoolean", "ReturnValueBytes", "ReturnValueInputState", "ReturnValueOutputState", "ReturnValueListImageStreamInfo", "ReturnValueGetPublicFileResult", "ReturnValuePluginInstanceDescriptor", "ReturnValueCameraFeedback", "ReturnValueConfigUpdated", "ReturnAutoConfigureResult", "ReturnValueUint32", "ReturnValueRequestModuleDataStreamReply", "ReturnValueGetExtensionSchemas" }, new[]{ "Content" }, new[]{ typeof(global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.RequestModuleDataStreamReply), global::PluginLoader.RequestModuleDataStreamReply.Parser, new[]{ "Channel", "InitialParameters" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.ConfigUpdated), global::PluginLoader.ConfigUpdated.Parser, new[]{ "PluginInstances" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.ClientAvailableParams), global::PluginLoader.ClientAvailableParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.CreatePluginInstanceParams), global::PluginLoader.CreatePluginInstanceParams.Parser, new[]{ "PluginName", "Json", "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.EnumeratePluginTypesParams), global::PluginLoader.EnumeratePluginTypesParams.Parser, new[]{ "NameOnly" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.EnumeratePluginInstancesParams), global::PluginLoader.EnumeratePluginInstancesParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.RemovePluginInstanceParams), global::PluginLoader.RemovePluginInstanceParams.Parser, new[]{ "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.ResetPluginsParams), global::PluginLoader.ResetPluginsParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.CreateModuleParams), global::PluginLoader.CreateModuleParams.Parser, new[]{ "ModuleType", "ModuleId", "SubmoduleReferences" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.RemoveModuleParams), global::PluginLoader.RemoveModuleParams.Parser, new[]{ "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.GetPluginModulesParams), global::PluginLoader.GetPluginModulesParams.Parser, new[]{ "ModuleType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.GetPublicFileParams), global::PluginLoader.GetPublicFileParams.Parser, new[]{ "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.GetPublicFileResult), global::PluginLoader.GetPublicFileResult.Parser, new[]{ "CacheStrategy", "CacheParams", "Contents" }, null, new[]{ typeof(global::PluginLoader.GetPublicFileResult.Types.CacheStrategy) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.ConfigParams), global::PluginLoader.ConfigParams.Parser, new[]{ "UpdateConfigParams" }, new[]{ "ConfigParams" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.UpdateConfigParams), global::PluginLoader.UpdateConfigParams.Parser, new[]{ "CommitId", "Config" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.AutoConfigureParams), global::PluginLoader.AutoConfigureParams.Parser, new[]{ "Config" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.AutoConfigureResult), global::PluginLoader.AutoConfigureResult.Parser, new[]{ "UpdatedConfig", "Errors", "Status" }, null, new[]{ typeof(global::PluginLoader.AutoConfigureResult.Types.Status) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.ConfigError), global::PluginLoader.ConfigError.Parser, new[]{ "Message", "PluginSettingsLocation", "ModuleId", "ModuleSettingsLocation" }, null, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
