/*
 * Describes one command message for an HTTP plugin and how it is encoded as protobuf. A static
 * reflection holder builds the file descriptor once. HttpPluginCommandParam keeps at most one of
 * two parameter messages, start-stream or stop-stream, in a single object slot beside a case enum,
 * and every shown write to the slot updates both together. Writing emits only the active case as
 * tag-prefixed bytes. Parsing routes each known tag back through the property setters, so the case
 * follows the last field read. Fields this type does not recognise are kept and written back out.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PluginLoader.Plugins
{
  /// <summary>Holder for reflection information generated from PluginLoader/Plugins/HttpPluginCommands.proto</summary>
  public static class HttpPluginCommandsReflection {
    #region Descriptor
    /// <summary>File descriptor for PluginLoader/Plugins/HttpPluginCommands.proto</summary>
    public static pbr::FileDescriptor Descriptor { get; }

    /// <summary>
    /// Runs once, before Descriptor is first read. It decodes the base64 descriptor bytes and hands
    /// them to the protobuf runtime with an empty dependency array.
    /// </summary>
    static HttpPluginCommandsReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci1QbHVnaW5Mb2FkZXIvUGx1Z2lucy9IdHRwUGx1Z2luQ29tbWFuZHMucHJv",
            "dG8SFFBsdWdpbkxvYWRlci5QbHVnaW5zIrgBChZIdHRwUGx1Z2luQ29tbWFu",
            "ZFBhcmFtEkYKE3N0YXJ0X3N0cmVhbV9wYXJhbXMYASABKAsyJy5QbHVnaW5M",
            "b2FkZXIuUGx1Z2lucy5TdGFydFN0cmVhbVBhcmFtc0gAEkQKEnN0b3Bfc3Ry",
            "ZWFtX3BhcmFtcxgCIAEoCzImLlBsdWdpbkxvYWRlci5QbHVnaW5zLlN0b3BT",
            "dHJlYW1QYXJhbXNIAEIQCg5jb21tYW5kX3BhcmFtcyJEChFTdGFydFN0cmVh",
            "bVBhcmFtcxILCgN1cmwYASABKAkSEAoIdXNlcm5hbWUYAiABKAkSEAoIcGFz",
            "c3dvcmQYAyABKAkiEgoQU3RvcFN0cmVhbVBhcmFtc2IGcHJvdG8z"));
      // The three type entries bind each message class to its parser and property names, in the
      // order the messages appear in the descriptor. HttpPluginCommandParam.Descriptor relies on
      // that order when it reads MessageTypes[0]. The CommandParams entry names the oneof whose
      // case property is CommandParamsCase.
      Descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Plugins.HttpPluginCommandParam), global::PluginLoader.Plugins.HttpPluginCommandParam.Parser, new[]{ "StartStreamParams", "StopStreamParams" }, new[]{ "CommandParams" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Plugins.StartStreamParams), global::PluginLoader.Plugins.StartStreamParams.Parser, new[]{ "Url", "Username", "Password" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PluginLoader.Plugins.StopStreamParams), global::PluginLoader.Plugins.StopStreamParams.Parser, null, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  /// <summary>
  /// The debugger shows the JSON text from ToString, and the nq specifier drops the surrounding
  /// quotes.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class HttpPluginCommandParam : pb::IMessage<HttpPluginCommandParam>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Stays null until a tag this type does not handle is parsed. Those fields are written after
    /// the known fields so they survive a parse-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Shared slot for whichever parameter message is active. The getters check commandParamsCase_
    /// before casting it, so its runtime type is never relied on alone.
    /// </summary>
    private object commandParams_;

    /// <summary>
    /// Values 1 and 2 equal the field numbers of the two parameter fields; None (0) means neither
    /// is set.
    /// </summary>
    public enum CommandParamsOneofCase {
      None = 0,
      StartStreamParams = 1,
      StopStreamParams = 2,
    }
    /// <summary>
    /// Starts at None, the enum's zero value, so a new message reports no parameters and both
    /// getters return null.
    /// </summary>
    private CommandParamsOneofCase commandParamsCase_;

    /// <summary>
    /// Parser builds an empty instance with the parameterless constructor and then fills it from
    /// input.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<HttpPluginCommandParam> Parser { get; } = new pb::MessageParser<HttpPluginCommandParam>(() => new HttpPluginCommandParam());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::PluginLoader.Plugins.HttpPluginCommandsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HttpPluginCommandParam() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HttpPluginCommandParam(HttpPluginCommandParam other) : this() {
      // Only the active case is copied, through its setter so the case moves with it; with None
      // nothing is assigned and the slot stays null.
      switch (other.CommandParamsCase) {
        case CommandParamsOneofCase.StartStreamParams:
          StartStreamParams = other.StartStreamParams.Clone();
          break;
        case CommandParamsOneofCase.StopStreamParams:
          StopStreamParams = other.StopStreamParams.Clone();
          break;
      }

      // Unknown fields are copied as well, so a clone writes the same bytes as the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HttpPluginCommandParam Clone() {
      return new HttpPluginCommandParam(this);
    }

    /// <summary>Field number for the "start_stream_params" field.</summary>
    public const int StartStreamParamsFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Plugins.StartStreamParams StartStreamParams {
      // Returns null whenever the other case, or none, is active, even though the slot may hold an
      // object.
      get { return commandParamsCase_ == CommandParamsOneofCase.StartStreamParams ? (global::PluginLoader.Plugins.StartStreamParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        // Null resets the case to None. Any non-null value replaces whatever the slot held,
        // including stop-stream parameters, because both cases share commandParams_.
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.StartStreamParams;
      }
    }

    /// <summary>Field number for the "stop_stream_params" field.</summary>
    public const int StopStreamParamsFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Plugins.StopStreamParams StopStreamParams {
      // Returns null unless the stop-stream case is active.
      get { return commandParamsCase_ == CommandParamsOneofCase.StopStreamParams ? (global::PluginLoader.Plugins.StopStreamParams) commandParams_ : null; }
      set {
        commandParams_ = value;
        // Mirrors the StartStreamParams setter: null clears the case, a value takes over the
        // shared slot.
        commandParamsCase_ = value == null ? CommandParamsOneofCase.None : CommandParamsOneofCase.StopStreamParams;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommandParamsOneofCase CommandParamsCase {
      get { return commandParamsCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearCommandParams() {
      commandParamsCase_ = CommandParamsOneofCase.None;
      commandParams_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as HttpPluginCommandParam);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(HttpPluginCommandParam other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The getters yield null for the inactive case, so messages holding different cases fail one
      // of these two payload comparisons.
      if (!object.Equals(StartStreamParams, other.StartStreamParams)) return false;
      if (!object.Equals(StopStreamParams, other.StopStreamParams)) return false;
      if (CommandParamsCase != other.CommandParamsCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the active payload's hash, the case number and any unknown
      // fields, so equal messages give equal hashes.
      int hash = 1;
      if (commandParamsCase_ == CommandParamsOneofCase.StartStreamParams) hash ^= StartStreamParams.GetHashCode();
      if (commandParamsCase_ == CommandParamsOneofCase.StopStreamParams) hash ^= StopStreamParams.GetHashCode();
      hash ^= (int) commandParamsCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces the JSON diagnostic form used for logging and for the debugger display.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (commandParamsCase_ == CommandParamsOneofCase.StartStreamParams) {
        // Tag 10 is (field 1 << 3) | wire type 2, the length-delimited type used for embedded
        // messages. WriteMessage then writes the length prefix and the body.
        output.WriteRawTag(10);
        output.WriteMessage(StartStreamParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.StopStreamParams) {
        // Tag 18 is (2 << 3) | 2.
        output.WriteRawTag(18);
        output.WriteMessage(StopStreamParams);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (commandParamsCase_ == CommandParamsOneofCase.StartStreamParams) {
        // One byte covers the tag, since field numbers 1 to 15 fit in a single tag byte.
        // ComputeMessageSize counts the length prefix plus the body, so a 5-byte StartStreamParams
        // adds 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StartStreamParams);
      }
      if (commandParamsCase_ == CommandParamsOneofCase.StopStreamParams) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StopStreamParams);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(HttpPluginCommandParam other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // If this message holds stop-stream parameters and other holds start-stream, the
      // StartStreamParams getter returns null. A new instance is assigned, and its setter switches
      // the case, dropping the stop-stream parameters. When both messages hold the same case, the
      // payloads merge instead.
      switch (other.CommandParamsCase) {
        case CommandParamsOneofCase.StartStreamParams:
          if (StartStreamParams == null) {
            StartStreamParams = new global::PluginLoader.Plugins.StartStreamParams();
          }
          StartStreamParams.MergeFrom(other.StartStreamParams);
          break;
        case CommandParamsOneofCase.StopStreamParams:
          if (StopStreamParams == null) {
            StopStreamParams = new global::PluginLoader.Plugins.StopStreamParams();
          }
          StopStreamParams.MergeFrom(other.StopStreamParams);
          break;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom below.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits of a tag are its wire type. For example, tag 12 is field 1 with wire
        // type 4.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Also catches a known field number sent with another wire type. For example, tag 8
            // (field 1 as a varint) is stored here, not read as StartStreamParams.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // When field 1 is already active, the existing payload is merged in first, so repeated
            // occurrences of the field accumulate. The setter then installs the result and sets
            // the case, so a later field 2 replaces it.
            global::PluginLoader.Plugins.StartStreamParams subBuilder = new global::PluginLoader.Plugins.StartStreamParams();
            if (commandParamsCase_ == CommandParamsOneofCase.StartStreamParams) {
              subBuilder.MergeFrom(StartStreamParams);
            }
            input.ReadMessage(subBuilder);
            StartStreamParams = subBuilder;
            break;
          }
          case 18: {
            // Same pattern for field 2: it merges with an active stop-stream payload, otherwise it
            // replaces whatever case was set.
            global::PluginLoader.Plugins.StopStreamParams subBuilder = new global::PluginLoader.Plugins.StopStreamParams();
            if (commandParamsCase_ == CommandParamsOneofCase.StopStreamParams) {
              subBuilder.MergeFrom(StopStreamParams);
            }
            input.ReadMessage(subBuilder);
            StopStreamParams = subBuilder;
            break;
          }
        }
      }
    }

  }

  #endregion

}
