#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MeldaTro.Gateway.Protobuf.Internal {

  /// <summary>Holder for reflection information generated from Internal/SelroLixCommands.proto</summary>
  public static partial class SelroLixCommandsReflection {

    #region Descriptor
    /// <summary>File descriptor for Internal/SelroLixCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor built by the static constructor. Reading this property triggers
      // that constructor, so it never returns before the build has finished. Callers can walk the
      // result, for example its MessageTypes list, to reach each command and result message by
      // name or by position.
      get { return descriptor; }
    }
    /// <summary>
    /// Written once, in the static constructor, and only read afterwards through Descriptor; it
    /// stays null only if that constructor failed, in which case the class can no longer be used at
    /// all.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs only once, under the runtime's type-initialization lock, before the first access to
    /// Descriptor, so concurrent first readers all see the same finished descriptor. The order of
    /// the two steps matters, because the bytes must be decoded before the descriptor can be built.
    /// The descriptor field is assigned only after both steps succeed. If either step throws, type
    /// initialization fails, and every later use of this class throws TypeInitializationException
    /// rather than retrying.
    /// </summary>
    static SelroLixCommandsReflection() {
      // The pieces are joined into one string before decoding, so the points where the text is
      // split have no effect on the resulting bytes. Changing any single character, however,
      // changes the schema the runtime sees. Text that is not valid Base64 makes FromBase64String
      // throw FormatException, which surfaces as the type-initialization failure described above.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChxJbnRlcm5hbC9HQ29yZUNvbW1hbmRzLnByb3RvEidSZW1vdGVQbHVnaW5z",
            "LkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwaC1R5cGVzLnByb3RvGhxJbnRl",
            "cm5hbC9IYXJkd2FyZVNldHVwLnByb3RvIsANCgxHQ29yZUNvbW1hbmQSXQoR",
            "Z2V0X2NvbmZpZ3VyYXRpb24YZSABKAsyQC5SZW1vdGVQbHVnaW5zLkdhdGV3",
            "YXkuUHJvdG9idWYuSW50ZXJuYWwuR2V0Q29uZmlndXJhdGlvbkNvbW1hbmRI",
            "ABJfChJwdXNoX2NvbmZpZ3VyYXRpb24YZiABKAsyQS5SZW1vdGVQbHVnaW5z",
            "LkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuUHVzaENvbmZpZ3VyYXRpb25D",
            "b21tYW5kSAASXAoRZ2V0X2hhcmR3YXJlX2luZm8YZyABKAsyPy5SZW1vdGVQ",
            "bHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuR2V0SGFyZHdhcmVJ",
            "bmZvQ29tbWFuZEgAEk8KCmxvY2tfc2V0dXAYaCABKAsyOS5SZW1vdGVQbHVn",
            "aW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuTG9ja1NldHVwQ29tbWFu",
            "ZEgAElMKDHVubG9ja19zZXR1cBhpIAEoCzI7LlJlbW90ZVBsdWdpbnMuR2F0",
            "ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5VbmxvY2tTZXR1cENvbW1hbmRIABJs",
            "ChljbGllbnRfY29uZW5jdGlvbl9jaGFuZ2VkGGogASgLMkcuUmVtb3RlUGx1",
            "Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLkNsaWVudENvbm5lY3Rp",
            "b25DaGFuZ2VkQ29tbWFuZEgAEk8KCnB1c2hfaW1hZ2UYayABKAsyOS5SZW1v",
            "dGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuUHVzaEltYWdl",
            "Q29tbWFuZEgAEmQKFW5vdGlmeV9tb2R1bGVfY3JlYXRlZBhsIAEoCzJDLlJl",
            "bW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5Ob3RpZnlN",
            "b2R1bGVDcmVhdGVkQ29tbWFuZEgAEmIKFHN0cmVhbV90YXNrX3Jlc3BvbnNl",
            "GG0gASgLMkIuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVy",
            "bmFsLlN0cmVhbVRhc2tSZXNwb25zZUNvbW1hbmRIABJkChVwdWJsaXNoX2lt",
            "YWdlX3N0cmVhbXMYbiABKAsyQy5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJv",
            "dG9idWYuSW50ZXJuYWwuUHVibGlzaEltYWdlU3RyZWFtc0NvbW1hbmRIABJR",
            "CgtwdXNoX2FjdGlvbhhvIAEoCzI6LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Q",
            "cm90b2J1Zi5JbnRlcm5hbC5QdXNoQWN0aW9uQ29tbWFuZEgAEloKEGdldF9h",
            "Y3Rpb25faW5mb3MYcCABKAsyPi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJv",
            "dG9idWYuSW50ZXJuYWwuR2V0QWN0aW9uSW5mb3NDb21tYW5kSAASXAoRc3Rv",
            "cmVfZ2xvYmFsX2RhdGEYcSABKAsyPy5SZW1vdGVQbHVnaW5zLkdhdGV3YXku",
            "UHJvdG9idWYuSW50ZXJuYWwuU3RvcmVHbG9iYWxEYXRhQ29tbWFuZEgAEloK",
            "EHJlYWRfZ2xvYmFsX2RhdGEYciABKAsyPi5SZW1vdGVQbHVnaW5zLkdhdGV3",
            "YXkuUHJvdG9idWYuSW50ZXJuYWwuUmVhZEdsb2JhbERhdGFDb21tYW5kSAAS",
            "XAoRY2xlYXJfZ2xvYmFsX2RhdGEYcyABKAsyPy5SZW1vdGVQbHVnaW5zLkdh",
            "dGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuQ2xlYXJHbG9iYWxEYXRhQ29tbWFu",
            "ZEgAElwKEXJlcG9ydF9zeW5jX3N0YXRlGHQgASgLMj8uUmVtb3RlUGx1Z2lu",
            "cy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLlJlcG9ydFN5bmNTdGF0ZUNv",
            "bW1hbmRIABJfChNnZXRfYWxsX2dsb2JhbF9kYXRhGHUgASgLMkAuUmVtb3Rl",
            "UGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLkdldEFsbEdsb2Jh",
            "bERhdGFDb21tYW5kSAASbwobZGlnaXRhbF9pbnB1dF9zdGF0ZV9jaGFuZ2Vk",
            "GHYgASgLMkguUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVy",
            "bmFsLkRpZ2l0YWxJbnB1dFN0YXRlQ2hhbmdlZENvbW1hbmRIAEIGCgRhcmdz",
            "ItEOChJHQ29yZUNvbW1hbmRSZXN1bHQSUgoGc3RhdHVzGAIgASgOMkIuUmVt",
            "b3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLkdDb3JlQ29t",
            "bWFuZFJlc3VsdC5TdGF0dXMSDwoHbWVzc2FnZRgDIAEoCRJcChFnZXRfY29u",
            "ZmlndXJhdGlvbhhlIAEoCzI/LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90",
            "b2J1Zi5JbnRlcm5hbC5HZXRDb25maWd1cmF0aW9uUmVzdWx0SAASXgoScHVz",
            "aF9jb25maWd1cmF0aW9uGGYgASgLMkAuUmVtb3RlUGx1Z2lucy5HYXRld2F5",
            "LlByb3RvYnVmLkludGVybmFsLlB1c2hDb25maWd1cmF0aW9uUmVzdWx0SAAS",
            "WwoRZ2V0X2hhcmR3YXJlX2luZm8YZyABKAsyPi5SZW1vdGVQbHVnaW5zLkdh",
            "dGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuR2V0SGFyZHdhcmVJbmZvUmVzdWx0",
            "SAASTgoKbG9ja19zZXR1cBhoIAEoCzI4LlJlbW90ZVBsdWdpbnMuR2F0ZXdh",
            "eS5Qcm90b2J1Zi5JbnRlcm5hbC5Mb2NrU2V0dXBSZXN1bHRIABJSCgx1bmxv",
            "Y2tfc2V0dXAYaSABKAsyOi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9i",
            "dWYuSW50ZXJuYWwuVW5sb2NrU2V0dXBSZXN1bHRIABJrChljbGllbnRfY29u",
            "ZW5jdGlvbl9jaGFuZ2VkGGogASgLMkYuUmVtb3RlUGx1Z2lucy5HYXRld2F5",
            "LlByb3RvYnVmLkludGVybmFsLkNsaWVudENvbm5lY3Rpb25DaGFuZ2VkUmVz",
            "dWx0SAASTgoKcHVzaF9pbWFnZRhrIAEoCzI4LlJlbW90ZVBsdWdpbnMuR2F0",
            "ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5QdXNoSW1hZ2VSZXN1bHRIABJjChVu",
            "b3RpZnlfbW9kdWxlX2NyZWF0ZWQYbCABKAsyQi5SZW1vdGVQbHVnaW5zLkdh",
            "dGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuTm90aWZ5TW9kdWxlQ3JlYXRlZFJl",
            "c3VsdEgAEmEKFHN0cmVhbV90YXNrX3Jlc3BvbnNlGG0gASgLMkEuUmVtb3Rl",
            "UGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFsLlN0cmVhbVRhc2tS",
            "ZXNwb25zZVJlc3VsdEgAEmMKFXB1Ymxpc2hfaW1hZ2Vfc3RyZWFtcxhuIAEo",
            "CzJCLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5Q",
            "dWJsaXNoSW1hZ2VTdHJlYW1zUmVzdWx0SAASUAoLcHVzaF9hY3Rpb24YbyAB",
            "KAsyOS5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwu",
            "UHVzaEFjdGlvblJlc3VsdEgAElkKEGdldF9hY3Rpb25faW5mb3MYcCABKAsy",
            "PS5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuR2V0",
            "QWN0aW9uSW5mb3NSZXN1bHRIABJbChFzdG9yZV9nbG9iYWxfZGF0YRhxIAEo",
            "CzI+LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5T",
            "dG9yZUdsb2JhbERhdGFSZXN1bHRIABJZChByZWFkX2dsb2JhbF9kYXRhGHIg",
            "ASgLMj0uUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLkludGVybmFs",
            "LlJlYWRHbG9iYWxEYXRhUmVzdWx0SAASWwoRY2xlYXJfZ2xvYmFsX2RhdGEY",
            "cyABKAsyPi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJu",
            "YWwuQ2xlYXJHbG9iYWxEYXRhUmVzdWx0SAASWwoRcmVwb3J0X3N5bmNfc3Rh",
            "dGUYdCABKAsyPi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50",
            "ZXJuYWwuUmVwb3J0U3luY1N0YXRlUmVzdWx0SAASXgoTZ2V0X2FsbF9nbG9i",
            "YWxfZGF0YRh1IAEoCzI/LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1",
            "Zi5JbnRlcm5hbC5HZXRBbGxHbG9iYWxEYXRhUmVzdWx0SAASbgobZGlnaXRh",
            "bF9pbnB1dF9zdGF0ZV9jaGFuZ2VkGHYgASgLMkcuUmVtb3RlUGx1Z2lucy5H",
            "YXRld2F5LlByb3RvYnVmLkludGVybmFsLkRpZ2l0YWxJbnB1dFN0YXRlQ2hh",
            "bmdlZFJlc3VsdEgAIjYKBlN0YXR1cxILCgdTVUNDRVNTEAASCwoHRkFJTFVS",
            "RRABEhIKDkRVUklOR19TVEFSVFVQEAJCBgoEYXJncyIuChBMb2NrU2V0dXBD",
            "b21tYW5kEgwKBHVzZXIYASABKAkSDAoEaG9zdBgCIAEoCSIRCg9Mb2NrU2V0",
            "dXBSZXN1bHQiFAoSVW5sb2NrU2V0dXBDb21tYW5kIhMKEVVubG9ja1NldHVw",
            "UmVzdWx0IhkKF0dldENvbmZpZ3VyYXRpb25Db21tYW5kImgKFkdldENvbmZp",
            "Z3VyYXRpb25SZXN1bHQSTgoOaGFyZHdhcmVfc2V0dXAYASABKAsyNi5SZW1v",
            "dGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuSW50ZXJuYWwuSGFyZHdhcmVT",
            "ZXR1cCJqChhQdXNoQ29uZmlndXJhdGlvbkNvbW1hbmQSTgoOaGFyZHdhcmVf",
            "c2V0dXAYASABKAsyNi5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYu",
            "SW50ZXJuYWwuSGFyZHdhcmVTZXR1cCIZChdQdXNoQ29uZmlndXJhdGlvblJl",
            "c3VsdCJRChZHZXRIYXJkd2FyZUluZm9Db21tYW5kEjcKCWNsaWVudF9pZBgB",
            "IAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkInMK",
            "FUdldEhhcmR3YXJlSW5mb1Jlc3VsdBJaCg5oYXJkd2FyZV9pbmZvcxgBIAMo",
            "CzJCLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5JbnRlcm5hbC5H",
            "ZXRIYXJkd2FyZUluZm9SZXN1bHRJdGVtIsoBChlHZXRIYXJkd2FyZUluZm9S",
            "ZXN1bHRJdGVtEg4KBnNlcmlhbBgBIAEoCRI8Cg5wbHVnaW5Mb2FkZXJJZBgC",
            "IAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkEkAK",
            "CGNhdGVnb3J5GAMgASgOMi4uUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3Rv",
            "YnVmLlBsdWdpbkNhdGVnb3J5EgwKBHR5cGUYBCABKAkSDwoHc3ViVHlwZRgF",
            "IAEoCSL5AQoeQ2xpZW50Q29ubmVjdGlvbkNoYW5nZWRDb21tYW5kElwKBXN0",
            "YXRlGAEgASgOMk0uUmVtb3RlUGx1Z2lucy5HYXRld2F5LlByb3RvYnVmLklu",
            "dGVybmFsLkNsaWVudENvbm5lY3Rpb25DaGFuZ2VkQ29tbWFuZC5TdGF0ZRI/",
            "CgtjbGllbnRfaW5mbxgCIAEoCzIqLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Q",
            "cm90b2J1Zi5DbGllbnRJbmZvIjgKBVN0YXRlEhAKDERJU0NPTk5FQ1RFRBAA",
            "EgwKCENPTk5FQ0VEEAESDwoLUkVDT05ORUNURUQQAiIfCh1DbGllbnRDb25u",
            "ZWN0aW9uQ2hhbmdlZFJlc3VsdCKeAgoQUHVzaEltYWdlQ29tbWFuZBI3Cglz",
            "dHJlYW1faWQYASABKAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9i",
            "dWYuR3VpZBI3CglwbHVnaW5faWQYAiABKAsyJC5SZW1vdGVQbHVnaW5zLkdh",
            "dGV3YXkuUHJvdG9idWYuR3VpZBIQCgh1dGNfdGltZRgDIAEoBBI4CgVjb2Rl",
            "YxgEIAEoDjIpLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5Db2Rl",
            "Y1R5cGUSDQoFaW1hZ2UYBSABKAwSPQoKZnJhbWVfdHlwZRgGIAEoDjIpLlJl",
            "bW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5GcmFtZVR5cGUiEQoPUHVz",
            "aEltYWdlUmVzdWx0IpcBChpOb3RpZnlNb2R1bGVDcmVhdGVkQ29tbWFuZBI3",
            "CglwbHVnaW5faWQYASABKAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJv",
            "dG9idWYuR3VpZBJACgZtb2R1bGUYAiABKAsyMC5SZW1vdGVQbHVnaW5zLkdh",
            "dGV3YXkuUHJvdG9idWYuUGx1Z2luTW9kdWxlSW5mbyIbChlOb3RpZnlNb2R1",
            "bGVDcmVhdGVkUmVzdWx0ItoBChlTdHJlYW1UYXNrUmVzcG9uc2VDb21tYW5k",
            "EjcKCXBsdWdpbl9pZBgBIAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Q",
            "cm90b2J1Zi5HdWlkEjcKCW1vZHVsZV9pZBgCIAEoCzIkLlJlbW90ZVBsdWdp",
            "bnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkEjcKCXN0cmVhbV9pZBgDIAEoCzIk",
            "LlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5HdWlkEhIKCnN0cmVh",
            "bV90YWcYBCABKAkiGgoYU3RyZWFtVGFza1Jlc3BvbnNlUmVzdWx0IsgBChpQ",
            "dWJsaXNoSW1hZ2VTdHJlYW1zQ29tbWFuZBI3CglwbHVnaW5faWQYASABKAsy",
            "JC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZBI3Cgltb2R1",
            "bGVfaWQYAiABKAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYu",
            "R3VpZBI4CgpzdHJlYW1faWRzGAMgAygLMiQuUmVtb3RlUGx1Z2lucy5HYXRl",
            "d2F5LlByb3RvYnVmLkd1aWQiGwoZUHVibGlzaEltYWdlU3RyZWFtc1Jlc3Vs",
            "dCIoChFQdXNoQWN0aW9uQ29tbWFuZBITCgthY3Rpb25fZGF0YRgBIAEoCSIS",
            "ChBQdXNoQWN0aW9uUmVzdWx0IhcKFUdldEFjdGlvbkluZm9zQ29tbWFuZCJZ",
            "ChRHZXRBY3Rpb25JbmZvc1Jlc3VsdBJBCgVpbmZvcxgBIAEoCzIyLlJlbW90",
            "ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5BY3Rpb25JbmZvc1dyYXBwZXIi",
            "NAoWU3RvcmVHbG9iYWxEYXRhQ29tbWFuZBILCgNrZXkYASABKAkSDQoFYnl0",
            "ZXMYAiABKAwiFwoVU3RvcmVHbG9iYWxEYXRhUmVzdWx0IiQKFVJlYWRHbG9i",
            "YWxEYXRhQ29tbWFuZBILCgNrZXkYASABKAkiJQoUUmVhZEdsb2JhbERhdGFS",
            "ZXN1bHQSDQoFYnl0ZXMYASABKAwiGAoWQ2xlYXJHbG9iYWxEYXRhQ29tbWFu",
            "ZCIXChVDbGVhckdsb2JhbERhdGFSZXN1bHQioAIKFlJlcG9ydFN5bmNTdGF0",
            "ZUNvbW1hbmQSNwoJcGx1Z2luX2lkGAEgASgLMiQuUmVtb3RlUGx1Z2lucy5H",
            "YXRld2F5LlByb3RvYnVmLkd1aWQSPwoRbW9kdWxlX2NoYW5uZWxfaWQYAiAB",
            "KAsyJC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZBJYCgVz",
            "dGF0ZRgDIAEoDjJJLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5J",
            "bnRlcm5hbC5SZXBvcnRTeW5jU3RhdGVDb21tYW5kLlN5bmNTdGF0ZSIyCglT",
            "eW5jU3RhdGUSCwoHVU5LTk9XThAAEgwKCERFVEVDVEVEEAESCgoGRkFJTEVE",
            "EAIiFwoVUmVwb3J0U3luY1N0YXRlUmVzdWx0IhkKF0dldEFsbEdsb2JhbERh",
            "dGFDb21tYW5kImcKFkdldEFsbEdsb2JhbERhdGFSZXN1bHQSTQoLZ2xvYmFs",
            "X2RhdGEYASADKAsyOC5SZW1vdGVQbHVnaW5zLkdhdGV3YXkuUHJvdG9idWYu",
            "SW50ZXJuYWwuR2xvYmFsRGF0YUVudHJ5IiwKD0dsb2JhbERhdGFFbnRyeRIL",
            "CgNrZXkYASABKAkSDAoEZGF0YRgCIAEoDCLPAgofRGlnaXRhbElucHV0U3Rh",
            "dGVDaGFuZ2VkQ29tbWFuZBI3CglwbHVnaW5faWQYASABKAsyJC5SZW1vdGVQ",
            "bHVnaW5zLkdhdGV3YXkuUHJvdG9idWYuR3VpZBI/ChFtb2R1bGVfY2hhbm5l",
            "bF9pZBgCIAEoCzIkLlJlbW90ZVBsdWdpbnMuR2F0ZXdheS5Qcm90b2J1Zi5H",
            "dWlkEmIKBXN0YXRlGAMgASgOMlMuUmVtb3RlUGx1Z2lucy5HYXRld2F5LlBy",
            "b3RvYnVmLkludGVybmFsLkRpZ2l0YWxJbnB1dFN0YXRlQ2hhbmdlZENvbW1h",
            "bmQuSW5wdXRTdGF0ZRIQCghpbnB1dF9pZBgEIAEoDSI8CgpJbnB1dFN0YXRl",
            "EgcKA0xPVxAAEg4KClRFUk1JTkFURUQQARIICgRISUdIEAISCwoHVU5LTk9X",
            "ThADIiAKHkRpZ2l0YWxJbnB1dFN0YXRlQ2hhbmdlZFJlc3VsdGIGcHJvdG8z"));
      // Building the descriptor first reads TypesReflection.Descriptor and
      // HardwareSetupReflection.Descriptor, which runs their static constructors, so the schemas
      // this one depends on exist before it is linked. The outer GeneratedClrTypeInfo declares no
      // file-level enums or extensions (the two nulls) and lists one entry per message, matched to
      // the schema's messages by position. Each entry gives the class, its Parser, property names
      // in field order, oneof names and nested enums. A null property list marks a message with no
      // fields. For example, SelroLixCommand lists 18 cases under oneof Args, while
      // SelroLixCommandResult puts Status and Message before those same 18 cases.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::MeldaTro.Gateway.Protobuf.TypesReflection.Descriptor, global::MeldaTro.Gateway.Protobuf.Internal.HardwareSetupReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommand), global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommand.Parser, new[]{ "GetConfiguration", "PushConfiguration", "GetHardwareInfo", "LockSetup", "UnlockSetup", "ClientConenctionChanged", "PushImage", "NotifyModuleCreated", "StreamTaskResponse", "PublishImageStreams", "PushAction", "GetActionInfos", "StoreGlobalData", "ReadGlobalData", "ClearGlobalData", "ReportSyncState", "GetAllGlobalData", "DigitalInputStateChanged" }, new[]{ "Args" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandResult), global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandResult.Parser, new[]{ "Status", "Message", "GetConfiguration", "PushConfiguration", "GetHardwareInfo", "LockSetup", "UnlockSetup", "ClientConenctionChanged", "PushImage", "NotifyModuleCreated", "StreamTaskResponse", "PublishImageStreams", "PushAction", "GetActionInfos", "StoreGlobalData", "ReadGlobalData", "ClearGlobalData", "ReportSyncState", "GetAllGlobalData", "DigitalInputStateChanged" }, new[]{ "Args" }, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandResult.Types.Status) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.LockSetupCommand), global::MeldaTro.Gateway.Protobuf.Internal.LockSetupCommand.Parser, new[]{ "User", "Host" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.LockSetupResult), global::MeldaTro.Gateway.Protobuf.Internal.LockSetupResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UnlockSetupCommand), global::MeldaTro.Gateway.Protobuf.Internal.UnlockSetupCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.UnlockSetupResult), global::MeldaTro.Gateway.Protobuf.Internal.UnlockSetupResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetConfigurationCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetConfigurationCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetConfigurationResult), global::MeldaTro.Gateway.Protobuf.Internal.GetConfigurationResult.Parser, new[]{ "HardwareSetup" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushConfigurationCommand), global::MeldaTro.Gateway.Protobuf.Internal.PushConfigurationCommand.Parser, new[]{ "HardwareSetup" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushConfigurationResult), global::MeldaTro.Gateway.Protobuf.Internal.PushConfigurationResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoCommand.Parser, new[]{ "ClientId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoResult), global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoResult.Parser, new[]{ "HardwareInfos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoResultItem), global::MeldaTro.Gateway.Protobuf.Internal.GetHardwareInfoResultItem.Parser, new[]{ "Serial", "PluginLoaderId", "Category", "Type", "SubType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedCommand), global::MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedCommand.Parser, new[]{ "State", "ClientInfo" }, null, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedCommand.Types.State) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedResult), global::MeldaTro.Gateway.Protobuf.Internal.ClientConnectionChangedResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushImageCommand), global::MeldaTro.Gateway.Protobuf.Internal.PushImageCommand.Parser, new[]{ "StreamId", "PluginId", "UtcTime", "Codec", "Image", "FrameType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushImageResult), global::MeldaTro.Gateway.Protobuf.Internal.PushImageResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.NotifyModuleCreatedCommand), global::MeldaTro.Gateway.Protobuf.Internal.NotifyModuleCreatedCommand.Parser, new[]{ "PluginId", "Module" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.NotifyModuleCreatedResult), global::MeldaTro.Gateway.Protobuf.Internal.NotifyModuleCreatedResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StreamTaskResponseCommand), global::MeldaTro.Gateway.Protobuf.Internal.StreamTaskResponseCommand.Parser, new[]{ "PluginId", "ModuleId", "StreamId", "StreamTag" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StreamTaskResponseResult), global::MeldaTro.Gateway.Protobuf.Internal.StreamTaskResponseResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PublishImageStreamsCommand), global::MeldaTro.Gateway.Protobuf.Internal.PublishImageStreamsCommand.Parser, new[]{ "PluginId", "ModuleId", "StreamIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PublishImageStreamsResult), global::MeldaTro.Gateway.Protobuf.Internal.PublishImageStreamsResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushActionCommand), global::MeldaTro.Gateway.Protobuf.Internal.PushActionCommand.Parser, new[]{ "ActionData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.PushActionResult), global::MeldaTro.Gateway.Protobuf.Internal.PushActionResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetActionInfosCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetActionInfosCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetActionInfosResult), global::MeldaTro.Gateway.Protobuf.Internal.GetActionInfosResult.Parser, new[]{ "Infos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StoreGlobalDataCommand), global::MeldaTro.Gateway.Protobuf.Internal.StoreGlobalDataCommand.Parser, new[]{ "Key", "Bytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.StoreGlobalDataResult), global::MeldaTro.Gateway.Protobuf.Internal.StoreGlobalDataResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReadGlobalDataCommand), global::MeldaTro.Gateway.Protobuf.Internal.ReadGlobalDataCommand.Parser, new[]{ "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReadGlobalDataResult), global::MeldaTro.Gateway.Protobuf.Internal.ReadGlobalDataResult.Parser, new[]{ "Bytes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ClearGlobalDataCommand), global::MeldaTro.Gateway.Protobuf.Internal.ClearGlobalDataCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ClearGlobalDataResult), global::MeldaTro.Gateway.Protobuf.Internal.ClearGlobalDataResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateCommand), global::MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateCommand.Parser, new[]{ "PluginId", "ModuleChannelId", "State" }, null, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateCommand.Types.SyncState) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateResult), global::MeldaTro.Gateway.Protobuf.Internal.ReportSyncStateResult.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetAllGlobalDataCommand), global::MeldaTro.Gateway.Protobuf.Internal.GetAllGlobalDataCommand.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GetAllGlobalDataResult), global::MeldaTro.Gateway.Protobuf.Internal.GetAllGlobalDataResult.Parser, new[]{ "GlobalData" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.GlobalDataEntry), global::MeldaTro.Gateway.Protobuf.Internal.GlobalDataEntry.Parser, new[]{ "Key", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedCommand), global::MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedCommand.Parser, new[]{ "PluginId", "ModuleChannelId", "State", "InputId" }, null, new[]{ typeof(global::MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedCommand.Types.InputState) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedResult), global::MeldaTro.Gateway.Protobuf.Internal.DigitalInputStateChangedResult.Parser, null, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
