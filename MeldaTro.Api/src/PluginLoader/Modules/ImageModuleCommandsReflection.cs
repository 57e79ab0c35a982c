/*
 * Builds the protobuf file descriptor for the image module command messages once per process and
 * exposes it through the Descriptor property. The static constructor decodes an embedded
 * serialized descriptor and links it against five dependency descriptors: the plugin enums, plugin
 * types, model primitives, data stream models, and the well-known Timestamp type. It then binds
 * ten CLR message types to their parsers and property names. Protobuf reflection reads message
 * metadata through this descriptor, so it must be fully built before any of these messages are
 * inspected reflectively.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PluginLoader.Modules {

  /// <summary>Holder for reflection information generated from PluginLoader/Modules/ImageModuleCommands.proto</summary>
  public static class ImageModuleCommandsReflection {

    #region Descriptor
    /// <summary>File descriptor for PluginLoader/Modules/ImageModuleCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field set by the static constructor, which the CLR runs before the first
      // access to any static member. Callers therefore never see it unassigned. If construction
      // threw, every access raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only in the static constructor and never reassigned afterwards in the shown code.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this at most once per application domain, and other threads block until it
    /// finishes. Reading each dependency's Descriptor triggers that class's own static initializer
    /// first, so the imported descriptors exist before this file is linked against them.
    /// </summary>
    static ImageModuleCommandsReflection() {
      // The Base64 chunks are joined and decoded into the serialized descriptor bytes. The text
      // must stay exactly as it is: a changed character either makes FromBase64String throw
      // FormatException or produces bytes that fail parsing in the next step.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci5QbHVnaW5Mb2FkZXIvTW9kdWxlcy9JbWFnZU1vZHVsZUNvbW1hbmRzLnBy",
            "b3RvEhRQbHVnaW5Mb2FkZXIuTW9kdWxlcxoeUGx1Z2luTG9hZGVyL0VudW1z",
            "L0VudW1zLnByb3RvGhhQbHVnaW5Mb2FkZXIvVHlwZXMucHJvdG8aF21vZGVs",
            "cy9wcmltaXRpdmVzLnByb3RvGhhtb2RlbHMvZGF0YV9zdHJlYW0ucHJvdG8a",
            "H2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8ijwYKF0ltYWdlTW9k",
            "dWxlQ29tbWFuZFBhcmFtEk4KF25ld19pbWFnZV9jb21tYW5kX3BhcmFtGAEg",
            "ASgLMisuUGx1Z2luTG9hZGVyLk1vZHVsZXMuTmV3SW1hZ2VDb21tYW5kUGFy",
            "YW1zSAASUQoZc3RhcnRfaW1hZ2Vfc3RyZWFtX3BhcmFtcxgCIAEoCzIsLlBs",
            "dWdpbkxvYWRlci5Nb2R1bGVzLlN0YXJ0SW1hZ2VTdHJlYW1QYXJhbXNIABJP",
            "ChhzdG9wX2ltYWdlX3N0cmVhbV9wYXJhbXMYAyABKAsyKy5QbHVnaW5Mb2Fk",
            "ZXIuTW9kdWxlcy5TdG9wSW1hZ2VTdHJlYW1QYXJhbXNIABJRChloYW5kbGVf",
            "c3RyZWFtX3Rhc2tfcGFyYW1zGAQgASgLMiwuUGx1Z2luTG9hZGVyLk1vZHVs",
            "ZXMuSGFuZGxlU3RyZWFtVGFza1BhcmFtc0gAElUKG3N0cmVhbV90YXNrX3Jl",
            "c3BvbnNlX3BhcmFtcxgFIAEoCzIuLlBsdWdpbkxvYWRlci5Nb2R1bGVzLlN0",
            "cmVhbVRhc2tSZXNwb25zZVBhcmFtc0gAElAKGGxpc3RfaW1hZ2Vfc3RyZWFt",
            "X3BhcmFtcxgGIAEoCzIsLlBsdWdpbkxvYWRlci5Nb2R1bGVzLkxpc3RJbWFn",
            "ZVN0cmVhbXNQYXJhbXNIABJWChtwdWJsaXNoX2ltYWdlX3N0cmVhbV9wYXJh",
            "bXMYByABKAsyLy5QbHVnaW5Mb2FkZXIuTW9kdWxlcy5QdWJsaXNoSW1hZ2VT",
            "dHJlYW1zUGFyYW1zSAASTgoUcmVxdWVzdF92aWRlb19zdHJlYW0YCCABKAsy",
            "Li5QbHVnaW5Mb2FkZXIuTW9kdWxlcy5SZXF1ZXN0VmlkZW9TdHJlYW1QYXJh",
            "bXNIABJKChJzdGFydF92aWRlb19zdHJlYW0YCSABKAsyLC5QbHVnaW5Mb2Fk",
            "ZXIuTW9kdWxlcy5TdGFydFZpZGVvU3RyZWFtUGFyYW1zSABCEAoOY29tbWFu",
            "ZF9wYXJhbXMilAIKFU5ld0ltYWdlQ29tbWFuZFBhcmFtcxINCgVpbWFnZRgB",
            "IAEoDBIvCgtwaWNEYXRlVGltZRgCIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5U",
            "aW1lc3RhbXASMQoFY29kZWMYAyABKA4yIi5QbHVnaW5Mb2FkZXIuRW51bXMu",
            "SW1hZ2VDb2RlY1R5cGUSMQoKZnJhbWVfdHlwZRgEIAEoDjIdLlBsdWdpbkxv",
            "YWRlci5FbnVtcy5GcmFtZVR5cGUSHwoJc3RyZWFtX2lkGAUgASgLMgwubW9k",
            "ZWxzLlV1aWQSNAoQcmVjZWl2ZV90aW1lX3V0YxgGIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5UaW1lc3RhbXAiOQoWU3RhcnRJbWFnZVN0cmVhbVBhcmFtcxIf",
            "CglzdHJlYW1faWQYASABKAsyDC5tb2RlbHMuVXVpZCI4ChVTdG9wSW1hZ2VT",
            "dHJlYW1QYXJhbXMSHwoJc3RyZWFtX2lkGAEgASgLMgwubW9kZWxzLlV1aWQi",
            "GAoWTGlzdEltYWdlU3RyZWFtc1BhcmFtcyKAAQoWSGFuZGxlU3RyZWFtVGFz",
            "a1BhcmFtcxItCgtzdHJlYW1fdGFzaxgBIAEoCzIYLlBsdWdpbkxvYWRlci5T",
            "dHJlYW1UYXNrEjcKEGltYWdlX3Jlc29sdXRpb24YAiABKAsyHS5QbHVnaW5M",
            "b2FkZXIuSW1hZ2VSZXNvbHV0aW9uIk8KGFN0cmVhbVRhc2tSZXNwb25zZVBh",
            "cmFtcxISCgpzdHJlYW1fdGFnGAEgASgJEh8KCXN0cmVhbV9pZBgCIAEoCzIM",
            "Lm1vZGVscy5VdWlkIj0KGVB1Ymxpc2hJbWFnZVN0cmVhbXNQYXJhbXMSIAoK",
            "c3RyZWFtX2lkcxgBIAMoCzIMLm1vZGVscy5VdWlkIkgKGFJlcXVlc3RWaWRl",
            "b1N0cmVhbVBhcmFtcxIsCgdyZXF1ZXN0GAEgASgLMhsubW9kZWxzLmRhdGFf",
            "c3RyZWFtLlJlcXVlc3QiOQoWU3RhcnRWaWRlb1N0cmVhbVBhcmFtcxIfCglz",
            "dHJlYW1faWQYASABKAsyDC5tb2RlbHMuVXVpZGIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes and resolves their imports against the dependency
      // array. It then pairs each message with a GeneratedClrTypeInfo entry, in the order the
      // messages appear in the descriptor. Each entry gives the CLR type, its static Parser, and
      // its property names in field order. ImageModuleCommandParam also names one oneof,
      // CommandParams, which covers its nine properties, so at most one command payload is set at
      // a time. ListImageStreamsParams passes null names because it has no fields. The outer two
      // nulls mean the file declares no top-level enums or extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::PluginLoader.Enums.EnumsReflection.Descriptor, global::PluginLoader.TypesReflection.Descriptor, global::Models.PrimitivesReflection.Descriptor, global::Models.DataStream.DataStreamReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.ImageModuleCommandParam), global::PluginLoader.Modules.ImageModuleCommandParam.Parser, new[]{ "NewImageCommandParam", "StartImageStreamParams", "StopImageStreamParams", "HandleStreamTaskParams", "StreamTaskResponseParams", "ListImageStreamParams", "PublishImageStreamParams", "RequestVideoStream", "StartVideoStream" }, new[]{ "CommandParams" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.NewImageCommandParams), global::PluginLoader.Modules.NewImageCommandParams.Parser, new[]{ "Image", "PicDateTime", "Codec", "FrameType", "StreamId", "ReceiveTimeUtc" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.StartImageStreamParams), global::PluginLoader.Modules.StartImageStreamParams.Parser, new[]{ "StreamId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.StopImageStreamParams), global::PluginLoader.Modules.StopImageStreamParams.Parser, new[]{ "StreamId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.ListImageStreamsParams), global::PluginLoader.Modules.ListImageStreamsParams.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.HandleStreamTaskParams), global::PluginLoader.Modules.HandleStreamTaskParams.Parser, new[]{ "StreamTask", "ImageResolution" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.StreamTaskResponseParams), global::PluginLoader.Modules.StreamTaskResponseParams.Parser, new[]{ "StreamTag", "StreamId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.PublishImageStreamsParams), global::PluginLoader.Modules.PublishImageStreamsParams.Parser, new[]{ "StreamIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.RequestVideoStreamParams), global::PluginLoader.Modules.RequestVideoStreamParams.Parser, new[]{ "Request" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Modules.StartVideoStreamParams), global::PluginLoader.Modules.StartVideoStreamParams.Parser, new[]{ "StreamId" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
