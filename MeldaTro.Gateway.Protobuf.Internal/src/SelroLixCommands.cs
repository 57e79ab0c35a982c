/*
 * Defines three protobuf message types: a command carrying an encoded image with stream and plugin
 * identifiers, a timestamp, a codec and a frame type; an empty result message; and a command
 * pairing a plugin identifier with module information. Every type follows the same path. Parser or
 * MergeFrom(CodedInputStream) leads into InternalMergeFrom, which dispatches on wire tags and
 * keeps unrecognised fields in _unknownFields. WriteTo leads into InternalWriteTo, which emits set
 * fields in ascending field number and then the unknown ones. CalculateSize must apply exactly the
 * same conditions as InternalWriteTo.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace MeldaTro.Gateway.Protobuf.Internal {

  /// <summary>
  /// Добавление изображения в видеопоток модуля
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PushImageCommand : pb::IMessage<PushImageCommand>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One static instance whose factory creates a fresh, empty PushImageCommand for parsing to
    /// fill, so a parse never mutates a message the caller already holds.
    /// </summary>
    private static readonly pb::MessageParser<PushImageCommand> _parser = new pb::MessageParser<PushImageCommand>(() => new PushImageCommand());
    /// <summary>
    /// Holds fields whose tags this type does not recognise. It stays null until one is read or
    /// merged, and it is written back after the known fields so that data survives a round trip
    /// through this type.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PushImageCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The index must match this message's position among the message types in
      // SelroLixCommandsReflection. Reordering or inserting messages there shifts 15, 16 and 17.
      get { return global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandsReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageCommand() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageCommand(PushImageCommand other) : this() {
      // The Guid sub-messages are cloned so the copy and the original can be changed
      // independently; an absent (null) identifier stays null.
      streamId_ = other.streamId_ != null ? other.streamId_.Clone() : null;
      pluginId_ = other.pluginId_ != null ? other.pluginId_.Clone() : null;
      // Scalars and enums are values, so assignment copies them; Image is an immutable ByteString,
      // so sharing its reference is enough.
      utcTime_ = other.utcTime_;
      codec_ = other.codec_;
      image_ = other.image_;
      frameType_ = other.frameType_;
      // Unknown fields are cloned too, so the copy serializes to the same bytes as the original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageCommand Clone() {
      // Makes a deep copy through the copy constructor; Equals between the original and the clone
      // returns true until either one is changed.
      return new PushImageCommand(this);
    }

    /// <summary>Field number for the "stream_id" field.</summary>
    public const int StreamIdFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent: InternalWriteTo skips it, CalculateSize counts nothing for
    /// it, and Equals treats two nulls as equal.
    /// </summary>
    private global::MeldaTro.Gateway.Protobuf.Guid streamId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.Guid StreamId {
      get { return streamId_; }
      set {
        // Accepts null, which clears the field; there is no separate presence flag.
        streamId_ = value;
      }
    }

    /// <summary>Field number for the "plugin_id" field.</summary>
    public const int PluginIdFieldNumber = 2;
    private global::MeldaTro.Gateway.Protobuf.Guid pluginId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.Guid PluginId {
      get { return pluginId_; }
      set {
        pluginId_ = value;
      }
    }

    /// <summary>Field number for the "utc_time" field.</summary>
    public const int UtcTimeFieldNumber = 3;
    /// <summary>
    /// Zero is the default and is never written, so a receiver cannot tell an explicit 0 from an
    /// unset value.
    /// </summary>
    private ulong utcTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ulong UtcTime {
      get { return utcTime_; }
      set {
        utcTime_ = value;
      }
    }

    /// <summary>Field number for the "codec" field.</summary>
    public const int CodecFieldNumber = 4;
    /// <summary>
    /// Unknown is the default: when Codec holds it, field 4 is left off the wire, and the reading
    /// side gets Unknown back only through this initializer.
    /// </summary>
    private global::MeldaTro.Gateway.Protobuf.CodecType codec_ = global::MeldaTro.Gateway.Protobuf.CodecType.Unknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.CodecType Codec {
      get { return codec_; }
      set {
        codec_ = value;
      }
    }

    /// <summary>Field number for the "image" field.</summary>
    public const int ImageFieldNumber = 5;
    /// <summary>
    /// Starts as the empty ByteString rather than null, so the code below reads Image.Length
    /// without a null check.
    /// </summary>
    private pb::ByteString image_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString Image {
      get { return image_; }
      set {
        // Unlike the Guid fields, this setter rejects null (CheckNotNull throws
        // ArgumentNullException); assign ByteString.Empty to clear the image.
        image_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "frame_type" field.</summary>
    public const int FrameTypeFieldNumber = 6;
    /// <summary>
    /// Error is this field's default value, so a command whose frame type is Error sends no field
    /// 6, and the receiver sees Error only because of this initializer.
    /// </summary>
    private global::MeldaTro.Gateway.Protobuf.FrameType frameType_ = global::MeldaTro.Gateway.Protobuf.FrameType.Error;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.FrameType FrameType {
      get { return frameType_; }
      set {
        frameType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A null argument, or one that is not a PushImageCommand, becomes null through the as-cast
      // and then compares unequal.
      return Equals(other as PushImageCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PushImageCommand other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles null on either side: two absent identifiers are equal, and one
      // absent with one present are not. Otherwise the Guid's own Equals decides.
      if (!object.Equals(StreamId, other.StreamId)) return false;
      if (!object.Equals(PluginId, other.PluginId)) return false;
      if (UtcTime != other.UtcTime) return false;
      if (Codec != other.Codec) return false;
      // ByteString overloads != to compare contents, so two distinct instances holding the same
      // image bytes count as equal.
      if (Image != other.Image) return false;
      if (FrameType != other.FrameType) return false;
      // Unknown fields take part in equality, so two commands with equal known fields but
      // different unrecognised data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Fields at their default are skipped, following the same rules as writing, and each present
      // field is XORed into the starting value 1.
      int hash = 1;
      if (streamId_ != null) hash ^= StreamId.GetHashCode();
      if (pluginId_ != null) hash ^= PluginId.GetHashCode();
      if (UtcTime != 0UL) hash ^= UtcTime.GetHashCode();
      if (Codec != global::MeldaTro.Gateway.Protobuf.CodecType.Unknown) hash ^= Codec.GetHashCode();
      if (Image.Length != 0) hash ^= Image.GetHashCode();
      if (FrameType != global::MeldaTro.Gateway.Protobuf.FrameType.Error) hash ^= FrameType.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // The diagnostic JSON text is what the class's DebuggerDisplay attribute shows in the
      // debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }
    /// <summary>
    /// Each raw tag is (field number &lt;&lt; 3) | wire type. For example, 10 means field 1 with
    /// wire type 2 (length-delimited).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (streamId_ != null) {
        output.WriteRawTag(10);
        // WriteMessage writes the sub-message's length before its bytes, which is why the tag
        // carries wire type 2.
        output.WriteMessage(StreamId);
      }
      if (pluginId_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(PluginId);
      }
      if (UtcTime != 0UL) {
        // 24 means field 3 with wire type 0 (varint).
        output.WriteRawTag(24);
        output.WriteUInt64(UtcTime);
      }
      if (Codec != global::MeldaTro.Gateway.Protobuf.CodecType.Unknown) {
        // 32 means field 4 as a varint. The enum is cast to int, so a number with no named member
        // still round trips.
        output.WriteRawTag(32);
        output.WriteEnum((int) Codec);
      }
      if (Image.Length != 0) {
        // 42 means field 5, length-delimited: a length varint followed by the raw image bytes.
        output.WriteRawTag(42);
        output.WriteBytes(Image);
      }
      if (FrameType != global::MeldaTro.Gateway.Protobuf.FrameType.Error) {
        // 48 means field 6 as a varint.
        output.WriteRawTag(48);
        output.WriteEnum((int) FrameType);
      }
      if (_unknownFields != null) {
        // Unknown fields always come last, after the known fields, wherever they appeared in the
        // input.
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must stay in step with InternalWriteTo: the same fields under the same conditions. Enclosing
    /// messages use this value as their length prefix, so a mismatch corrupts the stream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (streamId_ != null) {
        // The 1 counts the single-byte tag, which holds because every field number here is below
        // 16. ComputeMessageSize adds the length prefix to the nested message's size.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StreamId);
      }
      if (pluginId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PluginId);
      }
      if (UtcTime != 0UL) {
        // Example: UtcTime = 300 needs two varint bytes, giving 1 + 2 = 3 bytes for the field.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(UtcTime);
      }
      if (Codec != global::MeldaTro.Gateway.Protobuf.CodecType.Unknown) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Codec);
      }
      if (Image.Length != 0) {
        // Example: a 1000-byte image needs 2 bytes of length varint plus 1000 data bytes, giving 1
        // + 1002 = 1003.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Image);
      }
      if (FrameType != global::MeldaTro.Gateway.Protobuf.FrameType.Error) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FrameType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null argument is ignored. Scalars are overwritten only when other's value is not the
    /// default, and Guid sub-messages are merged recursively. As a result, a merge cannot reset a
    /// field to its default: merging UtcTime 0 into a command holding 5 leaves 5.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PushImageCommand other) {
      if (other == null) {
        return;
      }
      if (other.streamId_ != null) {
        if (streamId_ == null) {
          // An empty Guid is installed through the setter first; an existing Guid is merged into
          // rather than replaced.
          StreamId = new global::MeldaTro.Gateway.Protobuf.Guid();
        }
        StreamId.MergeFrom(other.StreamId);
      }
      if (other.pluginId_ != null) {
        if (pluginId_ == null) {
          PluginId = new global::MeldaTro.Gateway.Protobuf.Guid();
        }
        PluginId.MergeFrom(other.PluginId);
      }
      if (other.UtcTime != 0UL) {
        UtcTime = other.UtcTime;
      }
      if (other.Codec != global::MeldaTro.Gateway.Protobuf.CodecType.Unknown) {
        Codec = other.Codec;
      }
      // The ByteString reference is shared, and the whole image replaces the current one rather
      // than being appended.
      if (other.Image.Length != 0) {
        Image = other.Image;
      }
      if (other.FrameType != global::MeldaTro.Gateway.Protobuf.FrameType.Error) {
        FrameType = other.FrameType;
      }
      // The other message's unknown fields are added to this one's set, which is created if this
      // message had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Leads into InternalMergeFrom, so values already in this message are combined with the
      // parsed ones rather than cleared first.
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the current input or length limit. A tag
    /// counts as known only if both the field number and the wire type match exactly.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 (end-group) carries no payload, and returning on it ends this message's field
      // loop at once.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag not listed below is kept in _unknownFields rather than dropped, and is
            // written out again on serialization. This includes a known field number arriving with
            // an unexpected wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (streamId_ == null) {
              StreamId = new global::MeldaTro.Gateway.Protobuf.Guid();
            }
            // If the stream repeats field 1, the later occurrence merges into the same Guid
            // instead of replacing it, following protobuf's rule for embedded messages.
            input.ReadMessage(StreamId);
            break;
          }
          case 18: {
            if (pluginId_ == null) {
              PluginId = new global::MeldaTro.Gateway.Protobuf.Guid();
            }
            input.ReadMessage(PluginId);
            break;
          }
          case 24: {
            // A repeated scalar field simply overwrites the earlier one, so the last occurrence in
            // the stream wins.
            UtcTime = input.ReadUInt64();
            break;
          }
          case 32: {
            // The int is cast without a check, so a number with no named CodecType member is
            // stored as that raw value.
            Codec = (global::MeldaTro.Gateway.Protobuf.CodecType) input.ReadEnum();
            break;
          }
          case 42: {
            // Replaces any image bytes read earlier from the same stream.
            Image = input.ReadBytes();
            break;
          }
          case 48: {
            FrameType = (global::MeldaTro.Gateway.Protobuf.FrameType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Статус добавления изображения в видеопоток модуля
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PushImageResult : pb::IMessage<PushImageResult>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Same parser pattern as PushImageCommand: a fresh, empty PushImageResult for every parse.
    /// </summary>
    private static readonly pb::MessageParser<PushImageResult> _parser = new pb::MessageParser<PushImageResult>(() => new PushImageResult());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PushImageResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandsReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageResult() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageResult(PushImageResult other) : this() {
      // The message declares no fields, so copying only clones its unknown fields.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PushImageResult Clone() {
      return new PushImageResult(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PushImageResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PushImageResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no declared fields, two results are equal exactly when their unknown fields are
      // equal, so any two freshly created results are equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // A result without unknown fields always hashes to 1.
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Without unknown fields nothing is written, so a default result serializes to zero bytes,
      // matching CalculateSize returning 0.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PushImageResult other) {
      if (other == null) {
        return;
      }
      // Merging only adds the other result's unknown fields.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Every tag read falls to the default branch, so all data in the input is kept as unknown
      // fields and reappears on write.
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
        }
      }
    }

  }

  /// <summary>
  /// Сообщить о создании модуля
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class NotifyModuleCreatedCommand : pb::IMessage<NotifyModuleCreatedCommand>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Same parser pattern as the other two types, producing a fresh NotifyModuleCreatedCommand for
    /// each parse.
    /// </summary>
    private static readonly pb::MessageParser<NotifyModuleCreatedCommand> _parser = new pb::MessageParser<NotifyModuleCreatedCommand>(() => new NotifyModuleCreatedCommand());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NotifyModuleCreatedCommand> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::MeldaTro.Gateway.Protobuf.Internal.SelroLixCommandsReflection.Descriptor.MessageTypes[17]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotifyModuleCreatedCommand() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotifyModuleCreatedCommand(NotifyModuleCreatedCommand other) : this() {
      // Both sub-messages are cloned, so changing the copy's Module leaves the original untouched.
      pluginId_ = other.pluginId_ != null ? other.pluginId_.Clone() : null;
      module_ = other.module_ != null ? other.module_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotifyModuleCreatedCommand Clone() {
      return new NotifyModuleCreatedCommand(this);
    }

    /// <summary>Field number for the "plugin_id" field.</summary>
    public const int PluginIdFieldNumber = 1;
    /// <summary>
    /// Here plugin_id is field 1, while in PushImageCommand it is field 2, so tag 10 refers to
    /// different fields in the two types.
    /// </summary>
    private global::MeldaTro.Gateway.Protobuf.Guid pluginId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.Guid PluginId {
      get { return pluginId_; }
      set {
        pluginId_ = value;
      }
    }

    /// <summary>Field number for the "module" field.</summary>
    public const int ModuleFieldNumber = 2;
    /// <summary>
    /// Null means no module information: the field is skipped on write and left out of the size and
    /// the hash.
    /// </summary>
    private global::MeldaTro.Gateway.Protobuf.PluginModuleInfo module_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::MeldaTro.Gateway.Protobuf.PluginModuleInfo Module {
      get { return module_; }
      set {
        module_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as NotifyModuleCreatedCommand);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NotifyModuleCreatedCommand other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Module equality is delegated to PluginModuleInfo's Equals; null on both sides counts as
      // equal.
      if (!object.Equals(PluginId, other.PluginId)) return false;
      if (!object.Equals(Module, other.Module)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (pluginId_ != null) hash ^= PluginId.GetHashCode();
      if (module_ != null) hash ^= Module.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (pluginId_ != null) {
        // Tag 10 means field 1, length-delimited; tag 18 below means field 2 with the same wire
        // type.
        output.WriteRawTag(10);
        output.WriteMessage(PluginId);
      }
      if (module_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Module);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (pluginId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PluginId);
      }
      if (module_ != null) {
        // Each nested message costs one tag byte plus its length prefix and body, as computed by
        // ComputeMessageSize.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Module);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NotifyModuleCreatedCommand other) {
      if (other == null) {
        return;
      }
      if (other.pluginId_ != null) {
        if (pluginId_ == null) {
          PluginId = new global::MeldaTro.Gateway.Protobuf.Guid();
        }
        PluginId.MergeFrom(other.PluginId);
      }
      // Merges into the existing PluginModuleInfo through that type's own MergeFrom instead of
      // replacing it, creating an empty one first when none is set.
      if (other.module_ != null) {
        if (module_ == null) {
          Module = new global::MeldaTro.Gateway.Protobuf.PluginModuleInfo();
        }
        Module.MergeFrom(other.Module);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    /// <summary>
    /// The same tag loop as in PushImageCommand, with only tags 10 and 18 recognised and everything
    /// else kept as unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.Runtime.CompilerServices.CompilerGenerated, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            if (pluginId_ == null) {
              PluginId = new global::MeldaTro.Gateway.Protobuf.Guid();
            }
            input.ReadMessage(PluginId);
            break;
          }
          case 18: {
            // As with the Guid, a second field 2 in the stream merges into the Module read earlier
            // rather than replacing it.
            if (module_ == null) {
              Module = new global::MeldaTro.Gateway.Protobuf.PluginModuleInfo();
            }
            input.ReadMessage(Module);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
