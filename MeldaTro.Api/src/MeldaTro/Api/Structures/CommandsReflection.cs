#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MeldaTro.Api.Structures {

  /// <summary>Holder for reflection information generated from Structures/Commands.proto</summary>
  public static partial class CommandsReflection {
    #region Descriptor
    /// <summary>File descriptor for Structures/Commands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before any static member is reached, so this
      // getter never sees the field unset unless that constructor threw. If it threw, every access
      // raises `TypeInitializationException` instead.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor assigns this once and nothing else in this class writes it. Every
    /// caller of `Descriptor` therefore shares the same instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once per application domain. Any exception here leaves the whole class unusable
    /// for the rest of the process, so the encoded data and the type list below must stay
    /// consistent with each other.
    /// </summary>
    static CommandsReflection() {
      // `string.Concat` joins the fragments in order, and `FromBase64String` turns the joined text
      // into the serialized descriptor bytes. Fragments must not be reordered, trimmed or edited.
      // Malformed Base64 makes `FromBase64String` throw `FormatException`. A valid string with
      // different bytes would describe messages that no longer match the CLR types bound below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChlTdHJ1Y3R1cmVzL0NvbW1hbmRzLnByb3RvEhxSZW1vdGVQbHVnaW5zLkFw",
            "aS5TdHJ1Y3R1cmVzGhZTdHJ1Y3R1cmVzL1R5cGVzLnByb3RvGhxTdHJ1Y3R1",
            "cmVzL0VudW1zL0VudW1zLnByb3RvGh9TdHJ1Y3R1cmVzL1BsdWdpbkNvbW1h",
            "bmRzLnByb3RvGh9TdHJ1Y3R1cmVzL01vZHVsZUNvbW1hbmRzLnByb3RvGjFT",
            "dHJ1Y3R1cmVzL1BsdWdpbnMvUGx1Z2luSW5zdGFuY2VEZXNjcmlwdG9yLnBy",
            "b3RvGh9TdHJ1Y3R1cmVzL0NhbWVyYUZlZWRiYWNrLnByb3RvGh5TdHJ1Y3R1",
            "cmVzL1BsdWdpbk1lc3NhZ2UucHJvdG8ivwsKFFBsdWdpbkNvbW1hbmRXcmFw",
            "cGVyEjsKCGluc3RhbmNlGAEgASgLMikuUmVtb3RlUGx1Z2lucy5BcGkuU3Ry",
            "dWN0dXJlcy5HdWlkV3JhcHBlchI8CgljbGllbnRfaWQYAiABKAsyKS5SZW1v",
            "dGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLkd1aWRXcmFwcGVyEhIKCm1lc3Nh",
            "Z2VfaWQYAyABKA0SOwoIdHJhY2VfaWQYBCABKAsyKS5SZW1vdGVQbHVnaW5z",
            "LkFwaS5TdHJ1Y3R1cmVzLkd1aWRXcmFwcGVyElYKF2NsaWVudF9hdmFpbGFi",
            "bGVfcGFyYW1zGAggASgLMjMuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0dXJl",
            "cy5DbGllbnRBdmFpbGFibGVQYXJhbXNIABJYChRwbHVnaW5fY3JlYXRlX3Bh",
            "cmFtcxgKIAEoCzI4LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuQ3Jl",
            "YXRlUGx1Z2luSW5zdGFuY2VQYXJhbXNIABJSChVwbHVnaW5fY29tbWFuZF9w",
            "YXJhbXMYCyABKAsyMS5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLlBs",
            "dWdpbkNvbW1hbmRQYXJhbXNIABJWChJwbHVnaW5fbGlzdF9wYXJhbXMYDCAB",
            "KAsyOC5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLkVudW1lcmF0ZVBs",
            "dWdpblR5cGVzUGFyYW1zSAASZAoccGx1Z2luX2xpc3RfaW5zdGFuY2VzX3Bh",
            "cmFtcxgNIAEoCzI8LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuRW51",
            "bWVyYXRlUGx1Z2luSW5zdGFuY2VzUGFyYW1zSAASWAoUcGx1Z2luX3JlbW92",
            "ZV9wYXJhbXMYDiABKAsyOC5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVz",
            "LlJlbW92ZVBsdWdpbkluc3RhbmNlUGFyYW1zSAASUAoUcGx1Z2luc19yZXNl",
            "dF9wYXJhbXMYDyABKAsyMC5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVz",
            "LlJlc2V0UGx1Z2luc1BhcmFtc0gAElAKFG1vZHVsZV9jcmVhdGVfcGFyYW1z",
            "GBQgASgLMjAuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5DcmVhdGVN",
            "b2R1bGVQYXJhbXNIABJQChRtb2R1bGVfcmVtb3ZlX3BhcmFtcxgVIAEoCzIw",
            "LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuUmVtb3ZlTW9kdWxlUGFy",
            "YW1zSAASUgoVbW9kdWxlX2NvbW1hbmRfcGFyYW1zGBYgASgLMjEuUmVtb3Rl",
            "UGx1Z2lucy5BcGkuU3RydWN0dXJlcy5Nb2R1bGVDb21tYW5kUGFyYW1zSAAS",
            "UgoSbW9kdWxlX2xpc3RfcGFyYW1zGBcgASgLMjQuUmVtb3RlUGx1Z2lucy5B",
            "cGkuU3RydWN0dXJlcy5HZXRQbHVnaW5Nb2R1bGVzUGFyYW1zSAASTwoScHVi",
            "bGljX2ZpbGVfcGFyYW1zGBggASgLMjEuUmVtb3RlUGx1Z2lucy5BcGkuU3Ry",
            "dWN0dXJlcy5HZXRQdWJsaWNGaWxlUGFyYW1zSAASWAoYdmFsaWRhdGVfc2V0",
            "dGluZ3NfcGFyYW1zGB4gASgLMjQuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0",
            "dXJlcy5WYWxpZGF0ZVNldHRpbmdzUGFyYW1zSAASRQoOcGx1Z2luX21lc3Nh",
            "Z2UYHyABKAsyKy5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLlBsdWdp",
            "bk1lc3NhZ2VIAEITChFnZW5lcmljX3BhcmFtZXRlckoECAkQClISYXBpX2Nv",
            "bW1hbmRfcGFyYW1zIrMPChhQbHVnaW5Db21tYW5kUmV0dXJuVmFsdWUSWgoG",
            "c3RhdHVzGAEgASgOMkouUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5Q",
            "bHVnaW5Db21tYW5kUmV0dXJuVmFsdWUuUGx1Z2luQ29tbWFuZFN0YXR1cxIU",
            "CgxpbmZvX21lc3NhZ2UYAiABKAkSEgoKbWVzc2FnZV9pZBgDIAEoDRIdChNy",
            "ZXR1cm5fdmFsdWVfc3RyaW5nGAQgASgJSAASRgoRcmV0dXJuX3ZhbHVlX2d1",
            "aWQYBSABKAsyKS5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLkd1aWRX",
            "cmFwcGVySAASWQofcmV0dXJuX3ZhbHVlX3JlbW90ZV9wbHVnaW5faW5mbxgG",
            "IAEoCzIuLlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuUmVtb3RlUGx1",
            "Z2luSW5mb0gAElMKGHJldHVybl92YWx1ZV9saXN0X3N0cmluZxgHIAEoCzIv",
            "LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuU3RyaW5nTGlzdFdyYXBw",
            "ZXJIABJPChZyZXR1cm5fdmFsdWVfbGlzdF9ndWlkGAggASgLMi0uUmVtb3Rl",
            "UGx1Z2lucy5BcGkuU3RydWN0dXJlcy5HdWlkTGlzdFdyYXBwZXJIABJpCiRy",
            "ZXR1cm5fdmFsdWVfbGlzdF9yZW1vdGVfcGx1Z2luX2luZm8YCSABKAsyOS5S",
            "ZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLlJlbW90ZVBsdWdpbkluZm9M",
            "aXN0V3JhcHBlckgAElgKG3JldHVybl92YWx1ZV9kaWN0X2d1aWRfdHlwZRgK",
            "IAEoCzIxLlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuR3VpZFR5cGVE",
            "aWN0V3JhcHBlckgAElwKHXJldHVybl92YWx1ZV9kaWN0X2d1aWRfc3RyaW5n",
            "GAsgASgLMjMuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5HdWlkU3Ry",
            "aW5nRGljdFdyYXBwZXJIABIeChRyZXR1cm5fdmFsdWVfYm9vbGVhbhgMIAEo",
            "CEgAEhwKEnJldHVybl92YWx1ZV9ieXRlcxgNIAEoDEgAElkKGHJldHVybl92",
            "YWx1ZV9pbnB1dF9zdGF0ZRgOIAEoDjI1LlJlbW90ZVBsdWdpbnMuQXBpLlN0",
            "cnVjdHVyZXMuRW51bXMuRGlnaXRhbElucHV0U3RhdGVIABJbChlyZXR1cm5f",
            "dmFsdWVfb3V0cHV0X3N0YXRlGA8gASgOMjYuUmVtb3RlUGx1Z2lucy5BcGku",
            "U3RydWN0dXJlcy5FbnVtcy5EaWdpdGFsT3V0cHV0U3RhdGVIABJnCiNyZXR1",
            "cm5fdmFsdWVfbGlzdF9pbWFnZV9zdHJlYW1faW5mbxgQIAEoCzI4LlJlbW90",
            "ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuSW1hZ2VTdHJlYW1JbmZvTGlzdFdy",
            "YXBwZXJIABJgCiNyZXR1cm5fdmFsdWVfZ2V0X3B1YmxpY19maWxlX3Jlc3Vs",
            "dBgSIAEoCzIxLlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuR2V0UHVi",
            "bGljRmlsZVJlc3VsdEgAEnEKJ3JldHVybl92YWx1ZV9wbHVnaW5faW5zdGFu",
            "Y2VfZGVzY3JpcHRvchgTIAEoCzI+LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVj",
            "dHVyZXMuUGx1Z2lucy5QbHVnaW5JbnN0YW5jZURlc2NyaXB0b3JIABJfChxy",
            "ZXR1cm5fdmFsdWVfY2FtZXJhX2ZlZWRiYWNrGBQgASgLMjcuUmVtb3RlUGx1",
            "Z2lucy5BcGkuU3RydWN0dXJlcy5SZXR1cm5WYWx1ZUNhbWVyYUZlZWRiYWNr",
            "SAAisAMKE1BsdWdpbkNvbW1hbmRTdGF0dXMSCwoHU1VDQ0VTUxAAEhgKFFVO",
            "S05PV05fUkVUVVJOX1ZBTFVFEAESEwoPVU5LTk9XTl9DT01NQU5EEAISHQoZ",
            "UExVR0lOX0lOU1RBTkNFX05PVF9GT1VORBADEh0KGU1PRFVMRV9JTlNUQU5D",
            "RV9OT1RfRk9VTkQQBBIXChNNT0RVTEVfVFlQRV9JTlZBTElEEAUSFwoTU0VS",
            "SUFMSVpBVElPTl9FUlJPUhAGEhIKDklOVEVSTkFMX0VSUk9SEAcSEwoPTUlT",
            "U0lOR19IQU5ETEVSEAgSGQoVSU5WQUxJRF9DT01NQU5EX1ZBTFVFEAkSEAoM",
            "R1JQQ19USU1FT1VUEAoSGwoXR1JQQ19TRVJWRVJfVU5BVkFJTEFCTEUQCxIb",
            "ChdJTlNUQU5DRV9BTFJFQURZX0VYSVNUUxAMEg4KCk5PX0NPTlRFTlQQDRIX",
            "ChNEVVJJTkdfUkVHSVNUUkFUSU9OEA4SGwoXUExVR0lOX0xPQURFUl9OT1Rf",
            "Rk9VTkQQDxIXChNVTktOT1dOX1BMVUdJTl9UWVBFEBBCCQoHY29udGVudEoE",
            "CBEQElItcmV0dXJuX3ZhbHVlX2dldF9oYXJkd2FyZV9pbmZvX2NvbW1hbmRf",
            "cmVzdWx0IhcKFUNsaWVudEF2YWlsYWJsZVBhcmFtcyJ9ChpDcmVhdGVQbHVn",
            "aW5JbnN0YW5jZVBhcmFtcxITCgtwbHVnaW5fbmFtZRgBIAEoCRIMCgRqc29u",
            "GAIgASgJEjwKCXBsdWdpbl9pZBgDIAEoCzIpLlJlbW90ZVBsdWdpbnMuQXBp",
            "LlN0cnVjdHVyZXMuR3VpZFdyYXBwZXIiLwoaRW51bWVyYXRlUGx1Z2luVHlw",
            "ZXNQYXJhbXMSEQoJbmFtZV9vbmx5GAEgASgIIiAKHkVudW1lcmF0ZVBsdWdp",
            "bkluc3RhbmNlc1BhcmFtcyJaChpSZW1vdmVQbHVnaW5JbnN0YW5jZVBhcmFt",
            "cxI8CglwbHVnaW5faWQYASABKAsyKS5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1",
            "Y3R1cmVzLkd1aWRXcmFwcGVyIhQKElJlc2V0UGx1Z2luc1BhcmFtcyLbAQoS",
            "Q3JlYXRlTW9kdWxlUGFyYW1zEj4KC21vZHVsZV90eXBlGAEgASgLMikuUmVt",
            "b3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5UeXBlV3JhcHBlchI8Cgltb2R1",
            "bGVfaWQYAiABKAsyKS5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLkd1",
            "aWRXcmFwcGVyEkcKFHN1Ym1vZHVsZV9yZWZlcmVuY2VzGAMgAygLMikuUmVt",
            "b3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5HdWlkV3JhcHBlciJSChJSZW1v",
            "dmVNb2R1bGVQYXJhbXMSPAoJbW9kdWxlX2lkGAEgASgLMikuUmVtb3RlUGx1",
            "Z2lucy5BcGkuU3RydWN0dXJlcy5HdWlkV3JhcHBlciItChZHZXRQbHVnaW5N",
            "b2R1bGVzUGFyYW1zEhMKC21vZHVsZV90eXBlGAEgASgJIiMKE0dldFB1Ymxp",
            "Y0ZpbGVQYXJhbXMSDAoEcGF0aBgBIAEoCSK3AQoTR2V0UHVibGljRmlsZVJl",
            "c3VsdBJXCg5jYWNoZV9zdHJhdGVneRgBIAEoDjI/LlJlbW90ZVBsdWdpbnMu",
            "QXBpLlN0cnVjdHVyZXMuR2V0UHVibGljRmlsZVJlc3VsdC5DYWNoZVN0cmF0",
            "ZWd5EhQKDGNhY2hlX3BhcmFtcxgCIAEoCRIQCghjb250ZW50cxgDIAEoDCIf",
            "Cg1DYWNoZVN0cmF0ZWd5Eg4KCkRPTlRfQ0FDSEUQAGIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::MeldaTro.Api.Structures.TypesReflection.Descriptor, global::MeldaTro.Api.Structures.Enums.EnumsReflection.Descriptor, global::MeldaTro.Api.Structures.PluginCommandsReflection.Descriptor, global::MeldaTro.Api.Structures.ModuleCommandsReflection.Descriptor, global::MeldaTro.Api.Structures.Plugins.PluginInstanceDescriptorReflection.Descriptor, global::MeldaTro.Api.Structures.CameraFeedbackReflection.Descriptor, global::MeldaTro.Api.Structures.PluginMessageReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.PluginCommandWrapper), global::MeldaTro.Api.Structures.PluginCommandWrapper.Parser, new[]{ "Instance", "ClientId", "MessageId", "TraceId", "ClientAvailableParams", "PluginCreateParams", "PluginCommandParams", "PluginListParams", "PluginListInstancesParams", "PluginRemoveParams", "PluginsResetParams", "ModuleCreateParams", "ModuleRemoveParams", "ModuleCommandParams", "ModuleListParams", "PublicFileParams", "ValidateSettingsParams", "PluginMessage" }, new[]{ "GenericParameter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.PluginCommandReturnValue), global::MeldaTro.Api.Structures.PluginCommandReturnValue.Parser, new[]{ "Status", "InfoMessage", "MessageId", "ReturnValueString", "ReturnValueGuid", "ReturnValueRemotePluginInfo", "ReturnValueListString", "ReturnValueListGuid", "ReturnValueListRemotePluginInfo", "ReturnValueDictGuidType", "ReturnValueDictGuidString", "ReturnValueBoolean", "ReturnValueBytes", "ReturnValueInputState", "ReturnValueOutputState", "ReturnValueListImageStreamInfo", "ReturnValueGetPublicFileResult", "ReturnValuePluginInstanceDescriptor", "ReturnValueCameraFeedback" }, new[]{ "Content" }, new[]{ typeof(global::MeldaTro.Api.Structures.PluginCommandReturnValue.Types.PluginCommandStatus) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.ClientAvailableParams), global::MeldaTro.Api.Structures.ClientAvailableParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.CreatePluginInstanceParams), global::MeldaTro.Api.Structures.CreatePluginInstanceParams.Parser, new[]{ "PluginName", "Json", "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.EnumeratePluginTypesParams), global::MeldaTro.Api.Structures.EnumeratePluginTypesParams.Parser, new[]{ "NameOnly" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.EnumeratePluginInstancesParams), global::MeldaTro.Api.Structures.EnumeratePluginInstancesParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.RemovePluginInstanceParams), global::MeldaTro.Api.Structures.RemovePluginInstanceParams.Parser, new[]{ "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.ResetPluginsParams), global::MeldaTro.Api.Structures.ResetPluginsParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.CreateModuleParams), global::MeldaTro.Api.Structures.CreateModuleParams.Parser, new[]{ "ModuleType", "ModuleId", "SubmoduleReferences" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.RemoveModuleParams), global::MeldaTro.Api.Structures.RemoveModuleParams.Parser, new[]{ "ModuleId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.GetPluginModulesParams), global::MeldaTro.Api.Structures.GetPluginModulesParams.Parser, new[]{ "ModuleType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.GetPublicFileParams), global::MeldaTro.Api.Structures.GetPublicFileParams.Parser, new[]{ "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.GetPublicFileResult), global::MeldaTro.Api.Structures.GetPublicFileResult.Parser, new[]{ "CacheStrategy", "CacheParams", "Contents" }, null, new[]{ typeof(global::MeldaTro.Api.Structures.GetPublicFileResult.Types.CacheStrategy) }, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
