/*
 * Builds and caches the protobuf file descriptor that describes the PTZ module command messages,
 * so the protobuf runtime can reflect over them. The static constructor decodes an embedded Base64
 * blob into serialized descriptor bytes. It then hands those bytes to
 * FileDescriptor.FromGeneratedCode together with the enums file descriptor it depends on and one
 * GeneratedClrTypeInfo per message. Each GeneratedClrTypeInfo ties a message to its CLR type, its
 * parser and its property names. The Descriptor property only returns the result, and the runtime
 * guarantees the constructor has finished before any caller reads it.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MeldaTro.Api.Structures.Modules {

  /// <summary>Holder for reflection information generated from Structures/Modules/PTZModuleCommands.proto</summary>
  public static partial class PTZModuleCommandsReflection {

    #region Descriptor
    /// <summary>File descriptor for Structures/Modules/PTZModuleCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The C# type-initialization rules run the static constructor before this getter's body
      // executes, so the field is already assigned here. If that constructor threw, every access
      // surfaces a TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never written afterwards,
    /// so every caller shares the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once per type, before the first static member access, and blocks other
    /// threads until it completes. The two steps must stay in this order because the descriptor
    /// cannot be built until its bytes have been decoded.
    /// </summary>
    static PTZModuleCommandsReflection() {
      // The string chunks are joined first and decoded as one Base64 string, so a chunk boundary
      // may fall anywhere in the data. Editing, dropping or reordering a chunk makes
      // FromBase64String throw FormatException or yields bytes that the following parse rejects.
      // The bytes must stay consistent with the type list passed below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CipTdHJ1Y3R1cmVzL01vZHVsZXMvUFRaTW9kdWxlQ29tbWFuZHMucHJvdG8S",
            "JFJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuTW9kdWxlcxocU3RydWN0",
            "dXJlcy9FbnVtcy9FbnVtcy5wcm90byKQDAoVUFRaTW9kdWxlQ29tbWFuZFBh",
            "cmFtEkoKDW9uX3Bhbl9wYXJhbXMYASABKAsyMS5SZW1vdGVQbHVnaW5zLkFw",
            "aS5TdHJ1Y3R1cmVzLk1vZHVsZXMuT25QYW5QYXJhbXNIABJMCg5vbl90aWx0",
            "X3BhcmFtcxgCIAEoCzIyLlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMu",
            "TW9kdWxlcy5PblRpbHRQYXJhbXNIABJYChVvbl96b29tX2luX291dF9wYXJh",
            "bXMYAyABKAsyNy5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLk1vZHVs",
            "ZXMuT25ab29tSW5PdXRQYXJhbXNIABJeChhvbl9mb2N1c19uZWFyX2Zhcl9w",
            "YXJhbXMYBCABKAsyOi5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLk1v",
            "ZHVsZXMuT25Gb2N1c05lYXJGYXJQYXJhbXNIABJgChlvbl9pcmlzX29wZW5f",
            "Y2xvc2VfcGFyYW1zGAUgASgLMjsuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0",
            "dXJlcy5Nb2R1bGVzLk9uSXJpc09wZW5DbG9zZVBhcmFtc0gAElMKEm9uX2hv",
            "bWVfcG9zX3BhcmFtcxgGIAEoCzI1LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVj",
            "dHVyZXMuTW9kdWxlcy5PbkhvbWVQb3NQYXJhbXNIABJlChtvbl9zcGVjaWFs",
            "X2Z1bmN0aW9uc19wYXJhbXMYByABKAsyPi5SZW1vdGVQbHVnaW5zLkFwaS5T",
            "dHJ1Y3R1cmVzLk1vZHVsZXMuT25TcGVjaWFsRnVuY3Rpb25zUGFyYW1zSAAS",
            "XwoZb25fcHJlX3Bvc19jYWxsX3VwX3BhcmFtcxgIIAEoCzI6LlJlbW90ZVBs",
            "dWdpbnMuQXBpLlN0cnVjdHVyZXMuTW9kdWxlcy5PblByZVBvc0NhbGxVcFBh",
            "cmFtc0gAEloKFm9uX3ByZV9wb3Nfc2F2ZV9wYXJhbXMYCSABKAsyOC5SZW1v",
            "dGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLk1vZHVsZXMuT25QcmVQb3NTYXZl",
            "UGFyYW1zSAASXAoXb25fcHJlX3Bvc19jbGVhcl9wYXJhbXMYCiABKAsyOS5S",
            "ZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLk1vZHVsZXMuT25QcmVQb3ND",
            "bGVhclBhcmFtc0gAEmcKHW9uX2RlZmF1bHRfcG9zX2NhbGxfdXBfcGFyYW1z",
            "GAsgASgLMj4uUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0dXJlcy5Nb2R1bGVz",
            "Lk9uRGVmYXVsdFBvc0NhbGxVcFBhcmFtc0gAEmIKGm9uX2RlZmF1bHRfcG9z",
            "X3NhdmVfcGFyYW1zGAwgASgLMjwuUmVtb3RlUGx1Z2lucy5BcGkuU3RydWN0",
            "dXJlcy5Nb2R1bGVzLk9uRGVmYXVsdFBvc1NhdmVQYXJhbXNIABJkChtvbl9k",
            "ZWZhdWx0X3Bvc19jbGVhcl9wYXJhbXMYDSABKAsyPS5SZW1vdGVQbHVnaW5z",
            "LkFwaS5TdHJ1Y3R1cmVzLk1vZHVsZXMuT25EZWZhdWx0UG9zQ2xlYXJQYXJh",
            "bXNIABJkChtvbl9jYW1lcmFfdG91cl9zdGFydF9wYXJhbXMYDiABKAsyPS5S",
            "ZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLk1vZHVsZXMuT25DYW1lcmFU",
            "b3VyU3RhcnRQYXJhbXNIABJiChpvbl9jYW1lcmFfdG91cl9zdG9wX3BhcmFt",
            "cxgPIAEoCzI8LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMuTW9kdWxl",
            "cy5PbkNhbWVyYVRvdXJTdG9wUGFyYW1zSAASWwoWb25faHR0cF9jb21tYW5k",
            "X3BhcmFtcxgQIAEoCzI5LlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVjdHVyZXMu",
            "TW9kdWxlcy5PbkhUVFBDb21tYW5kUGFyYW1zSABCEAoOY29tbWFuZF9wYXJh",
            "bXMihQEKE09uSFRUUENvbW1hbmRQYXJhbXMSDAoEcGF0aBgBIAEoCRJBCgZt",
            "ZXRob2QYAiABKA4yMS5SZW1vdGVQbHVnaW5zLkFwaS5TdHJ1Y3R1cmVzLkVu",
            "dW1zLlJlcXVlc3RNZXRob2QSDAoEYm9keRgDIAEoCRIPCgdvcHRpb25zGAQg",
            "ASgJIhwKC09uUGFuUGFyYW1zEg0KBXNwZWVkGAEgASgFIh0KDE9uVGlsdFBh",
            "cmFtcxINCgVzcGVlZBgBIAEoBSIiChFPblpvb21Jbk91dFBhcmFtcxINCgVz",
            "cGVlZBgBIAEoBSIlChRPbkZvY3VzTmVhckZhclBhcmFtcxINCgVzcGVlZBgB",
            "IAEoBSImChVPbklyaXNPcGVuQ2xvc2VQYXJhbXMSDQoFc3BlZWQYASABKAUi",
            "EQoPT25Ib21lUG9zUGFyYW1zIpcBChhPblNwZWNpYWxGdW5jdGlvbnNQYXJh",
            "bXMSRAoHa2V5VHlwZRgBIAEoDjIzLlJlbW90ZVBsdWdpbnMuQXBpLlN0cnVj",
            "dHVyZXMuRW51bXMuRnVuY3Rpb25LZXlUeXBlEg0KBXN0YXRlGAIgASgIEhcK",
            "CnNwZWNpYWxLZXkYAyABKAVIAIgBAUINCgtfc3BlY2lhbEtleSIoChRPblBy",
            "ZVBvc0NhbGxVcFBhcmFtcxIQCghwb3NpdGlvbhgBIAEoBSImChJPblByZVBv",
            "c1NhdmVQYXJhbXMSEAoIcG9zaXRpb24YASABKAUiJwoTT25QcmVQb3NDbGVh",
            "clBhcmFtcxIQCghwb3NpdGlvbhgBIAEoBSIaChhPbkRlZmF1bHRQb3NDYWxs",
            "VXBQYXJhbXMiGAoWT25EZWZhdWx0UG9zU2F2ZVBhcmFtcyIZChdPbkRlZmF1",
            "bHRQb3NDbGVhclBhcmFtcyJNChdPbkNhbWVyYVRvdXJTdGFydFBhcmFtcxIO",
            "CgZ0b3VySUQYASABKAUSFQoIdG91ck5hbWUYAiABKAlIAIgBAUILCglfdG91",
            "ck5hbWUiGAoWT25DYW1lcmFUb3VyU3RvcFBhcmFtc2IGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::MeldaTro.Api.Structures.Enums.EnumsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.PTZModuleCommandParam), global::MeldaTro.Api.Structures.Modules.PTZModuleCommandParam.Parser, new[]{ "OnPanParams", "OnTiltParams", "OnZoomInOutParams", "OnFocusNearFarParams", "OnIrisOpenCloseParams", "OnHomePosParams", "OnSpecialFunctionsParams", "OnPrePosCallUpParams", "OnPrePosSaveParams", "OnPrePosClearParams", "OnDefaultPosCallUpParams", "OnDefaultPosSaveParams", "OnDefaultPosClearParams", "OnCameraTourStartParams", "OnCameraTourStopParams", "OnHttpCommandParams" }, new[]{ "CommandParams" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnHTTPCommandParams), global::MeldaTro.Api.Structures.Modules.OnHTTPCommandParams.Parser, new[]{ "Path", "Method", "Body", "Options" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnPanParams), global::MeldaTro.Api.Structures.Modules.OnPanParams.Parser, new[]{ "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnTiltParams), global::MeldaTro.Api.Structures.Modules.OnTiltParams.Parser, new[]{ "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnZoomInOutParams), global::MeldaTro.Api.Structures.Modules.OnZoomInOutParams.Parser, new[]{ "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnFocusNearFarParams), global::MeldaTro.Api.Structures.Modules.OnFocusNearFarParams.Parser, new[]{ "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnIrisOpenCloseParams), global::MeldaTro.Api.Structures.Modules.OnIrisOpenCloseParams.Parser, new[]{ "Speed" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnHomePosParams), global::MeldaTro.Api.Structures.Modules.OnHomePosParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnSpecialFunctionsParams), global::MeldaTro.Api.Structures.Modules.OnSpecialFunctionsParams.Parser, new[]{ "KeyType", "State", "SpecialKey" }, new[]{ "SpecialKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnPrePosCallUpParams), global::MeldaTro.Api.Structures.Modules.OnPrePosCallUpParams.Parser, new[]{ "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnPrePosSaveParams), global::MeldaTro.Api.Structures.Modules.OnPrePosSaveParams.Parser, new[]{ "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnPrePosClearParams), global::MeldaTro.Api.Structures.Modules.OnPrePosClearParams.Parser, new[]{ "Position" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnDefaultPosCallUpParams), global::MeldaTro.Api.Structures.Modules.OnDefaultPosCallUpParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnDefaultPosSaveParams), global::MeldaTro.Api.Structures.Modules.OnDefaultPosSaveParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnDefaultPosClearParams), global::MeldaTro.Api.Structures.Modules.OnDefaultPosClearParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnCameraTourStartParams), global::MeldaTro.Api.Structures.Modules.OnCameraTourStartParams.Parser, new[]{ "TourID", "TourName" }, new[]{ "TourName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Api.Structures.Modules.OnCameraTourStopParams), global::MeldaTro.Api.Structures.Modules.OnCameraTourStopParams.Parser, null, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
