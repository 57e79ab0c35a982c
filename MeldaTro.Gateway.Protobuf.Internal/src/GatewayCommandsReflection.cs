#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MeldaTro.Gateway.Protobuf.Internal {

  /// <summary>Holder for reflection information generated from Internal/GatewayCommands.proto</summary>
  public static class GatewayCommandsReflection {

    #region Descriptor
    /// <summary>File descriptor for Internal/GatewayCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first access to any static member of this class runs the static constructor, so the
      // field is always assigned before this getter returns it. If that constructor throws, the
      // runtime raises a TypeInitializationException on this and every later access instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor and read only by the Descriptor property. After
    /// initialization succeeds it holds the single shared FileDescriptor for this schema.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs a static constructor at most once, before the first use of the class, and
    /// makes concurrent first callers wait until it finishes, so no locking is needed here. The
    /// order is fixed: decode the bytes first, then build the descriptor from them, because the
    /// decoded bytes are the first argument of the build call.
    /// </summary>
    static GatewayCommandsReflection() {
      // The serialized descriptor is stored as base64 chunks that string.Concat joins into one
      // string before decoding. The chunks only form valid input together, so a schema change must
      // replace the whole string rather than edit one piece. Convert.FromBase64String throws a
      // FormatException on malformed input, such as a bad character or a total length that is not
      // a multiple of four, and that would make the whole class fail to initialize.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5JbnRlcm5hbC9HYXRld2F5Q29tbWFuZHMucHJvdG8SJ1JlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbBoLVHlwZXMucHJvdG8aHElu",
            "dGVybmFsL0hhcmR3YXJlU2V0dXAucHJvdG8itQoKDkdhdGV3YXlDb21tYW5k",
            "EgoKAmlkGAEgASgNEmwKGmdldF9wbHVnaW5faW5mb3Nfb2ZfbG9hZGVyGGQg",
            "ASgLMkYuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFs",
            "LkdldFBsdWdpbkluZm9zT2ZMb2FkZXJDb21tYW5kSAASZAoVZ2V0X2Nvbm5l",
            "Y3RlZF9jbGllbnRzGGUgASgLMkMuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlBy",
            "b3RvYnVmLkludGVybmFsLkdldENvbm5lY3RlZENsaWVudHNDb21tYW5kSAAS",
            "XAoUcmVzZXRfcmVtb3RlX3BsdWdpbnMYZiABKAsyPC5SZW1vdGVQbHVnaW5z",
            "LkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuUmVzZXRQbHVnaW5zQ29tbWFu",
            "ZEgAEmYKFnJlbW92ZV9wbHVnaW5faW5zdGFuY2UYZyABKAsyRC5SZW1vdGVQ",
            "bHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuUmVtb3ZlUGx1Z2lu",
            "SW5zdGFuY2VDb21tYW5kSAASZgoWY3JlYXRlX3BsdWdpbl9pbnN0YW5jZRho",
            "IAEoCzJELlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5h",
            "bC5DcmVhdGVQbHVnaW5JbnN0YW5jZUNvbW1hbmRIABJiChRnZXRfcGx1Z2lu",
            "X2luc3RhbmNlcxhpIAEoCzJCLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90",
            "b2J1Zi5JbnRlcm5hbC5HZXRQbHVnaW5JbnN0YW5jZXNDb21tYW5kSAASawoZ",
            "dXBkYXRlX2ltYWdlX3N0cmVhbV9zdGF0ZRhqIAEoCzJGLlJlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5VcGRhdGVJbWFnZVN0cmVh",
            "bVN0YXRlQ29tbWFuZEgAEl4KEmhhbmRsZV9zdHJlYW1fdGFzaxhrIAEoCzJA",
            "LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5IYW5k",
            "bGVTdHJlYW1UYXNrQ29tbWFuZEgAElcKDnJlY2VpdmVfYWN0aW9uGGwgASgL",
            "Mj0uUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLlJl",
            "Y2VpdmVBY3Rpb25Db21tYW5kSAASZgoWdXBkYXRlX3BsdWdpbl9zZXR0aW5n",
            "cxhtIAEoCzJELlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRl",
            "cm5hbC5VcGRhdGVQbHVnaW5TZXR0aW5nc0NvbW1hbmRIABJkChV1cGRhdGVf",
            "cGx1Z2luX21hcHBpbmcYbiABKAsyQy5SZW1vdGVQbHVnaW5zLkdhdGV3YXku",
            "UHJvdG9idWYuSW50ZXJuYWwuVXBkYXRlUGx1Z2luTWFwcGluZ0NvbW1hbmRI",
            "ABJiChRub3RpZnlfc2V0dXBfY2hhbmdlZBhvIAEoCzJCLlJlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5Ob3RpZnlTZXR1cENoYW5n",
            "ZWRDb21tYW5kSAASUQoLc3RvcF9wbHVnaW4YcCABKAsyOi5SZW1vdGVQbHVn",
            "aW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuU3RvcFBsdWdpbkNvbW1h",
            "bmRIAEIGCgRhcmdzIrkLChRHYXRld2F5Q29tbWFuZFJlc3VsdBIKCgJpZBgB",
            "IAEoDRJUCgZzdGF0dXMYAiABKA4yRC5SZW1vdGVQbHVnaW5zLkdhdGV3YXku",
            "UHJvdG9idWYuSW50ZXJuYWwuR2F0ZXdheUNvbW1hbmRSZXN1bHQuU3RhdHVz",
            "Eg8KB21lc3NhZ2UYAyABKAkSawoaZ2V0X3BsdWdpbl9pbmZvc19vZl9sb2Fk",
            "ZXIYZCABKAsyRS5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50",
            "ZXJuYWwuR2V0UGx1Z2luSW5mb3NPZkxvYWRlclJlc3VsdEgAEmMKFWdldF9j",
            "b25uZWN0ZWRfY2xpZW50cxhlIAEoCzJCLlJlbW90ZVBsdWdpbnMuR2F0ZXdh",
            "eS5Qcm90b2J1Zi5JbnRlcm5hbC5HZXRDb25uZWN0ZWRDbGllbnRzUmVzdWx0",
            "SAASWwoUcmVzZXRfcmVtb3RlX3BsdWdpbnMYZiABKAsyOy5SZW1vdGVQbHVn",
            "aW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuUmVzZXRQbHVnaW5zUmVz",
            "dWx0SAASZQoWcmVtb3ZlX3BsdWdpbl9pbnN0YW5jZRhnIAEoCzJDLlJlbW90",
            "ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5SZW1vdmVQbHVn",
            "aW5JbnN0YW5jZVJlc3VsdEgAEmUKFmNyZWF0ZV9wbHVnaW5faW5zdGFuY2UY",
            "aCABKAsyQy5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJu",
            "YWwuQ3JlYXRlUGx1Z2luSW5zdGFuY2VSZXN1bHRIABJhChRnZXRfcGx1Z2lu",
            "X2luc3RhbmNlcxhpIAEoCzJBLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90",
            "b2J1Zi5JbnRlcm5hbC5HZXRQbHVnaW5JbnN0YW5jZXNSZXN1bHRIABJqChl1",
            "cGRhdGVfaW1hZ2Vfc3RyZWFtX3N0YXRlGGogASgLMkUuUmVtb3RlUGx1Z2lu",
            "cy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLlVwZGF0ZUltYWdlU3RyZWFt",
            "U3RhdGVSZXN1bHRIABJdChJoYW5kbGVfc3RyZWFtX3Rhc2sYayABKAsyPy5S",
            "ZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuSGFuZGxl",
            "U3RyZWFtVGFza1Jlc3VsdEgAElYKDnJlY2VpdmVfYWN0aW9uGGwgASgLMjwu",
            "UmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLlJlY2Vp",
            "dmVBY3Rpb25SZXN1bHRIABJlChZ1cGRhdGVfcGx1Z2luX3NldHRpbmdzGG0g",
            "ASgLMkMuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFs",
            "LlVwZGF0ZVBsdWdpblNldHRpbmdzUmVzdWx0SAASYwoVdXBkYXRlX3BsdWdp",
            "bl9tYXBwaW5nGG4gASgLMkIuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3Rv",
            "YnVmLkludGVybmFsLlVwZGF0ZVBsdWdpbk1hcHBpbmdSZXN1bHRIABJhChRu",
            "b3RpZnlfc2V0dXBfY2hhbmdlZBhvIAEoCzJBLlJlbW90ZVBsdWdpbnMuR2F0",
            "ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5Ob3RpZnlTZXR1cENoYW5nZWRSZXN1",
            "bHRIABJQCgtzdG9wX3BsdWdpbhhwIAEoCzI5LlJlbW90ZVBsdWdpbnMuR2F0",
            "ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5TdG9wUGx1Z2luUmVzdWx0SAAiIgoG",
            "U3RhdHVzEgsKB1NVQ0NFU1MQABILCgdGQUlMVVJFEAFCBgoEYXJncyJYCh1H",
            "ZXRQbHVnaW5JbmZvc09mTG9hZGVyQ29tbWFuZBI3CgljbGllbnRfaWQYASAB",
            "KAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZCJgChxH",
            "ZXRQbHVnaW5JbmZvc09mTG9hZGVyUmVzdWx0EkAKDHBsdWdpbl9pbmZvcxgB",
            "IAMoCzIqLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5QbHVnaW5J",
            "bmZvIhwKGkdldENvbm5lY3RlZENsaWVudHNDb21tYW5kIlUKGUdldENvbm5l",
            "Y3RlZENsaWVudHNSZXN1bHQSOAoKY2xpZW50X2lkcxgBIAMoCzIkLlJlbW90",
            "ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkIk4KE1Jlc2V0UGx1Z2lu",
            "c0NvbW1hbmQSNwoJY2xpZW50X2lkGAEgASgLMiQuUmVtb3RlUGx1Z2lucy5H",
            "YXRld2F5LlByb3RvYnVmLkd1aWQiFAoSUmVzZXRQbHVnaW5zUmVzdWx0IlYK",
            "G1JlbW92ZVBsdWdpbkluc3RhbmNlQ29tbWFuZBI3CglwbHVnaW5faWQYASAB",
            "KAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZCIcChpS",
            "ZW1vdmVQbHVnaW5JbnN0YW5jZVJlc3VsdCK7AQobQ3JlYXRlUGx1Z2luSW5z",
            "dGFuY2VDb21tYW5kEjcKCWNsaWVudF9pZBgBIAEoCzIkLlJlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkEhMKC3BsdWdpbl9uYW1lGAIgASgJ",
            "EjcKCXBsdWdpbl9pZBgDIAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Q",
            "cm90b2J1Zi5HdWlkEhUKDXBsdWdpbl9jb25maWcYBCABKAkiHAoaQ3JlYXRl",
            "UGx1Z2luSW5zdGFuY2VSZXN1bHQiVAoZR2V0UGx1Z2luSW5zdGFuY2VzQ29t",
            "bWFuZBI3CgljbGllbnRfaWQYASABKAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3",
            "YXkuUHJvdG9idWYuR3VpZCJkChhHZXRQbHVnaW5JbnN0YW5jZXNSZXN1bHQS",
            "SAoQcGx1Z2luX2luc3RhbmNlcxgBIAMoCzIuLlJlbW90ZVBsdWdpbnMuR2F0",
            "ZXdheS5Qcm90b2J1Zi5QbHVnaW5JbnN0YW5jZSLOAgodVXBkYXRlSW1hZ2VT",
            "dHJlYW1TdGF0ZUNvbW1hbmQSNwoJcGx1Z2luX2lkGAEgASgLMiQuUmVtb3Rl",
            "UGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkd1aWQSNwoJbW9kdWxlX2lkGAIg",
            "ASgLMiQuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkd1aWQSNwoJ",
            "c3RyZWFtX2lkGAMgASgLMiQuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3Rv",
            "YnVmLkd1aWQSXwoJbmV3X3N0YXRlGAQgASgOMkwuUmVtb3RlUGx1Z2lucy5H",
            "YXRld2F5LlByb3RvYnVmLkludGVybmFsLlVwZGF0ZUltYWdlU3RyZWFtU3Rh",
            "dGVDb21tYW5kLlN0YXRlIiEKBVN0YXRlEgsKB1NUT1BQRUQQABILCgdTVEFS",
            "VEVEEAEiHgocVXBkYXRlSW1hZ2VTdHJlYW1TdGF0ZVJlc3VsdCLHAgoXSGFu",
            "ZGxlU3RyZWFtVGFza0NvbW1hbmQSCwoDdGFnGAEgASgJEj4KCnJlc29sdXRp",
            "b24YAiABKAsyKi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuUmVz",
            "b2x1dGlvbhIVCg1xdWFsaXR5X2xldmVsGAMgASgNEhcKD2F1ZGlvX2FjdGl2",
            "YXRlZBgEIAEoCBI3CglwbHVnaW5faWQYBSABKAsyJC5SZW1vdGVQbHVnaW5z",
            "LkdhdGV3YXkuUHJvdG9idWYuR3VpZBI3Cgltb2R1bGVfaWQYBiABKAsyJC5S",
            "ZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZBIZChFmcmFtZV9k",
            "aXN0YW5jZV9tcxgHIAEoDRIiChpzdHJlYW1fc2VsZWN0aW9uX2JlaGF2aW91",
            "chgIIAEoCSIYChZIYW5kbGVTdHJlYW1UYXNrUmVzdWx0ImQKFFJlY2VpdmVB",
            "Y3Rpb25Db21tYW5kEjcKCXBsdWdpbl9pZBgBIAEoCzIkLlJlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkEhMKC2FjdGlvbl9kYXRhGAIgASgJ",
            "IhUKE1JlY2VpdmVBY3Rpb25SZXN1bHQibAobVXBkYXRlUGx1Z2luU2V0dGlu",
            "Z3NDb21tYW5kEjcKCXBsdWdpbl9pZBgBIAEoCzIkLlJlbW90ZVBsdWdpbnMu",
            "R2F0ZXdheS5Qcm90b2J1Zi5HdWlkEhQKDG5ld19zZXR0aW5ncxgCIAEoCSIc",
            "ChpVcGRhdGVQbHVnaW5TZXR0aW5nc1Jlc3VsdCKVAQoaVXBkYXRlUGx1Z2lu",
            "TWFwcGluZ0NvbW1hbmQSNwoJcGx1Z2luX2lkGAEgASgLMiQuUmVtb3RlUGx1",
            "Z2lucy5HYXRld2F5LlByb3RvYnVmLkd1aWQSPgoHbW9kdWxlcxgCIAMoCzIt",
            "LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5Nb2R1bGVNYXBwaW5n",
            "IhsKGVVwZGF0ZVBsdWdpbk1hcHBpbmdSZXN1bHQitwEKGU5vdGlmeVNldHVw",
            "Q2hhbmdlZENvbW1hbmQSTgoOaGFyZHdhcmVfc2V0dXAYASABKAsyNi5SZW1v",
            "dGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuSGFyZHdhcmVT",
            "ZXR1cBJKCgZyZWFzb24YAiABKA4yOi5SZW1vdGVQbHVnaW5zLkdhdGV3YXku",
            "UHJvdG9idWYuSW50ZXJuYWwuU2V0dXBDaGFuZ2VSZWFzb24iGgoYTm90aWZ5",
            "U2V0dXBDaGFuZ2VkUmVzdWx0IkwKEVN0b3BQbHVnaW5Db21tYW5kEjcKCXBs",
            "dWdpbl9pZBgBIAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1",
            "Zi5HdWlkIhIKEFN0b3BQbHVnaW5SZXN1bHRiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, resolves references against the listed dependency
      // descriptors, and pairs each message in the schema with an entry in the type-info list by
      // position. Reading the two dependency Descriptor properties here runs their own static
      // constructors first, so both are fully built before this file needs them. The outer
      // GeneratedClrTypeInfo passes null for file-level enums and extensions and then lists 28
      // message entries. These are the GatewayCommand and GatewayCommandResult envelopes followed
      // by 13 Command/Result pairs. Reordering this list without changing the schema would attach
      // a type to the wrong message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::MeldaTro.Gateway.Protobuf.TypesReflection.Descriptor, global::MeldaTro.Gateway.Protobuf.Internal.HardwareSetupReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GatewayCommand), global::MeldaTro.Gateway.Protobuf.Internal.GatewayCommand.Parser, new[]{ "Id", "GetPluginInfosOfLoader", "GetConnectedClients", "ResetMeldaTro", "RemovePluginInstance", "CreatePluginInstance", "GetPluginInstances", "UpdateImageStreamState", "HandleStreamTask", "ReceiveAction", "UpdatePluginSettings", "UpdatePluginMapping", "NotifySetupChanged", "StopPlugin" }, new[]{ "Args" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GatewayCommandResult), global::MeldaTro.Gateway.Protobuf.Internal.GatewayCommandResult.Parser, new[]{ "Id", "Status", "Message", "GetPluginInfosOfLoader", "GetConnectedClients", "ResetMeldaTro", "RemovePluginInstance", "CreatePluginInstance", "GetPluginInstances", "UpdateImageStreamState", "HandleStreamTask", "ReceiveAction", "UpdatePluginSettings", "UpdatePluginMapping", "NotifySetupChanged", "StopPlugin" }, new[]{ "Args" }, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.GatewayCommandResult.Types.Status) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInfosOfLoaderCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInfosOfLoaderCommand.Parser, new[]{ "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInfosOfLoaderResult), global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInfosOfLoaderResult.Parser, new[]{ "PluginInfos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetConnectedClientsCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetConnectedClientsCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetConnectedClientsResult), global::MeldaTro.Gateway.Protobuf.Internal.GetConnectedClientsResult.Parser, new[]{ "ClientIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ResetPluginsCommand), global::MeldaTro.Gateway.Protobuf.Internal.ResetPluginsCommand.Parser, new[]{ "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ResetPluginsResult), global::MeldaTro.Gateway.Protobuf.Internal.ResetPluginsResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.RemovePluginInstanceCommand), global::MeldaTro.Gateway.Protobuf.Internal.RemovePluginInstanceCommand.Parser, new[]{ "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.RemovePluginInstanceResult), global::MeldaTro.Gateway.Protobuf.Internal.RemovePluginInstanceResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.CreatePluginInstanceCommand), global::MeldaTro.Gateway.Protobuf.Internal.CreatePluginInstanceCommand.Parser, new[]{ "ClientId", "PluginName", "PluginId", "PluginConfig" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.CreatePluginInstanceResult), global::MeldaTro.Gateway.Protobuf.Internal.CreatePluginInstanceResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInstancesCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInstancesCommand.Parser, new[]{ "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInstancesResult), global::MeldaTro.Gateway.Protobuf.Internal.GetPluginInstancesResult.Parser, new[]{ "PluginInstances" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdateImageStreamStateCommand), global::MeldaTro.Gateway.Protobuf.Internal.UpdateImageStreamStateCommand.Parser, new[]{ "PluginId", "ModuleId", "StreamId", "NewState" }, null, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdateImageStreamStateCommand.Types.State) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdateImageStreamStateResult), global::MeldaTro.Gateway.Protobuf.Internal.UpdateImageStreamStateResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.HandleStreamTaskCommand), global::MeldaTro.Gateway.Protobuf.Internal.HandleStreamTaskCommand.Parser, new[]{ "Tag", "Resolution", "QualityLevel", "AudioActivated", "PluginId", "ModuleId", "FrameDistanceMs", "StreamSelectionBehaviour" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.HandleStreamTaskResult), global::MeldaTro.Gateway.Protobuf.Internal.HandleStreamTaskResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReceiveActionCommand), global::MeldaTro.Gateway.Protobuf.Internal.ReceiveActionCommand.Parser, new[]{ "PluginId", "ActionData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReceiveActionResult), global::MeldaTro.Gateway.Protobuf.Internal.ReceiveActionResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginSettingsCommand), global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginSettingsCommand.Parser, new[]{ "PluginId", "NewSettings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginSettingsResult), global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginSettingsResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginMappingCommand), global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginMappingCommand.Parser, new[]{ "PluginId", "Modules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginMappingResult), global::MeldaTro.Gateway.Protobuf.Internal.UpdatePluginMappingResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.NotifySetupChangedCommand), global::MeldaTro.Gateway.Protobuf.Internal.NotifySetupChangedCommand.Parser, new[]{ "HardwareSetup", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.NotifySetupChangedResult), global::MeldaTro.Gateway.Protobuf.Internal.NotifySetupChangedResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StopPluginCommand), global::MeldaTro.Gateway.Protobuf.Internal.StopPluginCommand.Parser, new[]{ "PluginId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StopPluginResult), global::MeldaTro.Gateway.Protobuf.Internal.StopPluginResult.Parser, null, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
