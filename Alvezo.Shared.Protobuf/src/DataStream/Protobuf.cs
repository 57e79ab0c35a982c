/*
 * Defines two protocol buffer message types for the DataStream schema. Reply holds at most one of
 * a video, audio, raw-data or IO reply in its Parameters oneof, and VideoReply describes a video
 * stream by resolution, codec and a frame-distance value. Both serialize through Google.Protobuf:
 * WriteTo and the stream-based MergeFrom hand off to the library, which calls back into
 * InternalWriteTo and InternalMergeFrom to emit or consume tagged fields. CalculateSize must agree
 * byte for byte with InternalWriteTo, because the library uses it to size the length prefixes of
 * nested messages. Fields that a reader does not recognize are kept in an unknown-field set and
 * written back out, so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Models.DataStream {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class Reply : pb::IMessage<Reply>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Each parse starts from an empty Reply made by this factory, and the input is then merged
    /// into it.
    /// </summary>
    private static readonly pb::MessageParser<Reply> _parser = new pb::MessageParser<Reply>(() => new Reply());
    /// <summary>
    /// Stays null until an unrecognized field is read or merged in, and every use below first
    /// checks for that null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "video" field.</summary>
    public const int VideoFieldNumber = 1;

    /// <summary>Field number for the "audio" field.</summary>
    public const int AudioFieldNumber = 2;

    /// <summary>Field number for the "data" field.</summary>
    public const int DataFieldNumber = 3;

    /// <summary>Field number for the "io" field.</summary>
    public const int IoFieldNumber = 4;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Reply> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This is a position in the shared file descriptor's list of message types, so it depends on
      // the order in which the schema declares its messages.
      get { return global::Models.DataStream.DataStreamReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Reply() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Reply(Reply other) : this() {
      // Only the active member is cloned, so the copy shares no payload with the original. With
      // case None nothing is copied and the copy's case stays None.
      switch (other.ParametersCase) {
        case ParametersOneofCase.Video:
          Video = other.Video.Clone();
          break;
        case ParametersOneofCase.Audio:
          Audio = other.Audio.Clone();
          break;
        case ParametersOneofCase.Data:
          Data = other.Data.Clone();
          break;
        case ParametersOneofCase.Io:
          Io = other.Io.Clone();
          break;
      }

      // Unknown fields are carried over too, so the copy serializes to the same bytes as the
      // original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Reply Clone() {
      return new Reply(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.VideoReply Video {
      // Reading a member that is not the active one returns null rather than throwing. For
      // example, after Audio = x, Video reads null.
      get { return parametersCase_ == ParametersOneofCase.Video ? (global::Models.DataStream.VideoReply) parameters_ : null; }
      set {
        // Assigning any member replaces whichever member was active. Assigning null clears the
        // oneof to None, even when a different member was the active one.
        parameters_ = value;
        parametersCase_ = value == null ? ParametersOneofCase.None : ParametersOneofCase.Video;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.AudioReply Audio {
      get { return parametersCase_ == ParametersOneofCase.Audio ? (global::Models.DataStream.AudioReply) parameters_ : null; }
      set {
        parameters_ = value;
        parametersCase_ = value == null ? ParametersOneofCase.None : ParametersOneofCase.Audio;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.RawDataReply Data {
      get { return parametersCase_ == ParametersOneofCase.Data ? (global::Models.DataStream.RawDataReply) parameters_ : null; }
      set {
        parameters_ = value;
        parametersCase_ = value == null ? ParametersOneofCase.None : ParametersOneofCase.Data;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.IoReply Io {
      get { return parametersCase_ == ParametersOneofCase.Io ? (global::Models.DataStream.IoReply) parameters_ : null; }
      set {
        parameters_ = value;
        parametersCase_ = value == null ? ParametersOneofCase.None : ParametersOneofCase.Io;
      }
    }

    /// <summary>
    /// This is the single storage slot shared by all four members. parametersCase_ records which
    /// type it holds, and each getter casts only when the case matches.
    /// </summary>
    private object parameters_;
    /// <summary>Enum of possible cases for the "Parameters" oneof.</summary>
    public enum ParametersOneofCase {
      /// <summary>
      /// Video through Io carry the same numbers as the field-number constants declared above, and
      /// None marks an empty oneof.
      /// </summary>
      None = 0,
      Video = 1,
      Audio = 2,
      Data = 3,
      Io = 4,
    }
    private ParametersOneofCase parametersCase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ParametersOneofCase ParametersCase {
      get { return parametersCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearParameters() {
      // The case is reset together with the slot, so every getter returns null and InternalWriteTo
      // emits nothing for the oneof.
      parametersCase_ = ParametersOneofCase.None;
      parameters_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Reply);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Reply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive members read as null on both sides. Two Replies are therefore equal only when
      // they hold the same member with equal payloads.
      if (!object.Equals(Video, other.Video)) return false;
      if (!object.Equals(Audio, other.Audio)) return false;
      if (!object.Equals(Data, other.Data)) return false;
      if (!object.Equals(Io, other.Io)) return false;
      if (ParametersCase != other.ParametersCase) return false;
      // Unknown fields take part in equality, so two messages that differ only in unrecognized
      // data are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Only the active payload is mixed in, followed by the case number. For example, with Audio
      // active the hash is 1 ^ Audio.GetHashCode() ^ 2.
      if (parametersCase_ == ParametersOneofCase.Video) hash ^= Video.GetHashCode();
      if (parametersCase_ == ParametersOneofCase.Audio) hash ^= Audio.GetHashCode();
      if (parametersCase_ == ParametersOneofCase.Data) hash ^= Data.GetHashCode();
      if (parametersCase_ == ParametersOneofCase.Io) hash ^= Io.GetHashCode();
      hash ^= (int) parametersCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON diagnostic text, which is also what the DebuggerDisplay attribute shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Only the active member writes. Its tag is the field number shifted left three bits,
      // combined with wire type 2 for length-delimited data: field 1 gives 10, field 2 gives 18,
      // field 3 gives 26 and field 4 gives 34.
      if (parametersCase_ == ParametersOneofCase.Video) {
        output.WriteRawTag(10);
        output.WriteMessage(Video);
      }
      if (parametersCase_ == ParametersOneofCase.Audio) {
        output.WriteRawTag(18);
        output.WriteMessage(Audio);
      }
      if (parametersCase_ == ParametersOneofCase.Data) {
        output.WriteRawTag(26);
        output.WriteMessage(Data);
      }
      if (parametersCase_ == ParametersOneofCase.Io) {
        output.WriteRawTag(34);
        output.WriteMessage(Io);
      }
      // Unknown fields are written after the known ones.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each branch adds one byte because tags 10 to 34 each fit in a single varint byte, and
      // ComputeMessageSize includes the nested length prefix. For example, a 5-byte Video payload
      // costs 1 + (1 + 5) = 7 bytes.
      int size = 0;
      if (parametersCase_ == ParametersOneofCase.Video) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Video);
      }
      if (parametersCase_ == ParametersOneofCase.Audio) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Audio);
      }
      if (parametersCase_ == ParametersOneofCase.Data) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Data);
      }
      if (parametersCase_ == ParametersOneofCase.Io) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Io);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Reply other) {
      // A null argument leaves this message unchanged.
      if (other == null) {
        return;
      }
      // If other's active member matches ours, the payloads merge field by field. If it differs,
      // the getter returns null, so a new empty instance is assigned, which replaces our active
      // member before the merge. If other's case is None, the oneof here is left as it is.
      switch (other.ParametersCase) {
        case ParametersOneofCase.Video:
          if (Video == null) {
            Video = new global::Models.DataStream.VideoReply();
          }
          Video.MergeFrom(other.Video);
          break;
        case ParametersOneofCase.Audio:
          if (Audio == null) {
            Audio = new global::Models.DataStream.AudioReply();
          }
          Audio.MergeFrom(other.Audio);
          break;
        case ParametersOneofCase.Data:
          if (Data == null) {
            Data = new global::Models.DataStream.RawDataReply();
          }
          Data.MergeFrom(other.Data);
          break;
        case ParametersOneofCase.Io:
          if (Io == null) {
            Io = new global::Models.DataStream.IoReply();
          }
          Io.MergeFrom(other.Io);
          break;
      }
      // Unknown fields from both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom, so parsing adds to the current contents rather
      // than resetting them.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or at the end of the current nested message,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // The low three bits of a tag hold the wire type, and the value 4 is the end-group wire
      // type.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any unmatched tag is stored rather than rejected. This includes a known field number
            // with an unexpected wire type, such as field 1 sent as a varint (tag 8), and the
            // stored data is written back out later.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            global::Models.DataStream.VideoReply subBuilder = new global::Models.DataStream.VideoReply();
            // The old value is merged in only when the same member is already active. Repeated
            // occurrences of field 1 therefore merge together, while a different member arriving
            // later replaces the earlier one.
            if (parametersCase_ == ParametersOneofCase.Video) {
              subBuilder.MergeFrom(Video);
            }
            input.ReadMessage(subBuilder);
            // Assigning through the setter also switches parametersCase_.
            Video = subBuilder;
            break;
          }
          case 18: {
            global::Models.DataStream.AudioReply subBuilder = new global::Models.DataStream.AudioReply();
            if (parametersCase_ == ParametersOneofCase.Audio) {
              subBuilder.MergeFrom(Audio);
            }
            input.ReadMessage(subBuilder);
            Audio = subBuilder;
            break;
          }
          case 26: {
            global::Models.DataStream.RawDataReply subBuilder = new global::Models.DataStream.RawDataReply();
            if (parametersCase_ == ParametersOneofCase.Data) {
              subBuilder.MergeFrom(Data);
            }
            input.ReadMessage(subBuilder);
            Data = subBuilder;
            break;
          }
          case 34: {
            global::Models.DataStream.IoReply subBuilder = new global::Models.DataStream.IoReply();
            if (parametersCase_ == ParametersOneofCase.Io) {
              subBuilder.MergeFrom(Io);
            }
            input.ReadMessage(subBuilder);
            Io = subBuilder;
            break;
          }
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class VideoReply : pb::IMessage<VideoReply>
      , pb::IBufferMessage
  {
    /// <summary>
    /// As with Reply, each parse starts from an empty VideoReply made by this factory.
    /// </summary>
    private static readonly pb::MessageParser<VideoReply> _parser = new pb::MessageParser<VideoReply>(() => new VideoReply());
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "resolution" field.</summary>
    public const int ResolutionFieldNumber = 1;
    /// <summary>
    /// Null means no resolution was set, and the field is then neither written nor hashed.
    /// </summary>
    private global::Models.DataStream.Resolution resolution_;

    /// <summary>Field number for the "codec" field.</summary>
    public const int CodecFieldNumber = 2;
    /// <summary>
    /// Starts at CodecInvalid, which the methods below treat as the unset value: it is not written,
    /// hashed or merged.
    /// </summary>
    private global::Models.DataStream.CodecType codec_ = global::Models.DataStream.CodecType.CodecInvalid;

    /// <summary>Field number for the "frame_distance_ms" field.</summary>
    public const int FrameDistanceMsFieldNumber = 3;
    /// <summary>
    /// Zero counts as unset, and the field is then not written or merged.
    /// </summary>
    private uint frameDistanceMs_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<VideoReply> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This is the message-type position right after Reply's in the shared descriptor.
      get { return global::Models.DataStream.DataStreamReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoReply() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoReply(VideoReply other) : this() {
      // Resolution is cloned, so the copy does not share it with the original. The enum and the
      // uint are copied by value.
      resolution_ = other.resolution_ != null ? other.resolution_.Clone() : null;
      codec_ = other.codec_;
      frameDistanceMs_ = other.frameDistanceMs_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public VideoReply Clone() {
      return new VideoReply(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.Resolution Resolution {
      get { return resolution_; }
      set {
        resolution_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.CodecType Codec {
      get { return codec_; }
      set {
        codec_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint FrameDistanceMs {
      get { return frameDistanceMs_; }
      set {
        frameDistanceMs_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as VideoReply);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(VideoReply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Resolution is compared by value through its own Equals, and two null resolutions count as
      // equal.
      if (!object.Equals(Resolution, other.Resolution)) return false;
      if (Codec != other.Codec) return false;
      if (FrameDistanceMs != other.FrameDistanceMs) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Fields at their unset value add nothing to the hash, so a VideoReply with no fields set
      // and no unknown fields hashes to 1.
      if (resolution_ != null) hash ^= Resolution.GetHashCode();
      if (Codec != global::Models.DataStream.CodecType.CodecInvalid) hash ^= Codec.GetHashCode();
      if (FrameDistanceMs != 0) hash ^= FrameDistanceMs.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // The tags are 10 for Resolution (field 1, length-delimited), 16 for Codec (field 2, varint)
      // and 24 for FrameDistanceMs (field 3, varint). Fields at their unset value are skipped, so
      // an empty VideoReply writes zero bytes.
      if (resolution_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Resolution);
      }
      if (Codec != global::Models.DataStream.CodecType.CodecInvalid) {
        output.WriteRawTag(16);
        // The enum is written as its integer value in varint form.
        output.WriteEnum((int) Codec);
      }
      if (FrameDistanceMs != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(FrameDistanceMs);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo field by field. For example, FrameDistanceMs = 300 needs a
      // two-byte varint, so that field adds 1 + 2 = 3 bytes, while values up to 127 add 2 bytes.
      int size = 0;
      if (resolution_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Resolution);
      }
      if (Codec != global::Models.DataStream.CodecType.CodecInvalid) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Codec);
      }
      if (FrameDistanceMs != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(FrameDistanceMs);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(VideoReply other) {
      if (other == null) {
        return;
      }
      // Other's Resolution is merged into the existing one rather than replacing it, so fields
      // that other leaves unset keep their values here.
      if (other.resolution_ != null) {
        if (resolution_ == null) {
          Resolution = new global::Models.DataStream.Resolution();
        }
        Resolution.MergeFrom(other.Resolution);
      }
      // Only non-unset values are copied, so a merge can never reset Codec to CodecInvalid or
      // FrameDistanceMs to 0.
      if (other.Codec != global::Models.DataStream.CodecType.CodecInvalid) {
        Codec = other.Codec;
      }
      if (other.FrameDistanceMs != 0) {
        FrameDistanceMs = other.FrameDistanceMs;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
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
            // A Resolution is created only when absent, so repeated occurrences of field 1 merge
            // into the same object.
            if (resolution_ == null) {
              Resolution = new global::Models.DataStream.Resolution();
            }
            input.ReadMessage(Resolution);
            break;
          }
          case 16: {
            // The cast keeps any number read, including values the CodecType enum does not name.
            // Such values are stored and written back as the same number.
            Codec = (global::Models.DataStream.CodecType) input.ReadEnum();
            break;
          }
          case 24: {
            // If field 3 appears more than once, the last value read wins.
            FrameDistanceMs = input.ReadUInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
