/*
 * Holds one set of stream parameters in which at most one of five reply kinds is present: video,
 * audio, metadata, raw data or I/O. It converts that set to and from the protobuf wire format. The
 * five kinds share one object slot, parameterValues_, whose meaning comes only from
 * parameterValuesCase_, and setting any kind replaces the one held before. Copying, equality,
 * hashing, sizing, writing and merging each branch on that case. Adding a kind therefore means
 * updating every switch and if-chain, the enum and the tag cases in step. Unrecognized fields go
 * to _unknownFields and are written after the active kind.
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
  public sealed class StreamParameters : pb::IMessage<StreamParameters>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser serves every parse; its factory hands it a fresh, empty instance to fill
    /// each time.
    /// </summary>
    private static readonly pb::MessageParser<StreamParameters> _parser = new pb::MessageParser<StreamParameters>(() => new StreamParameters());
    /// <summary>
    /// Keeps fields read from the wire whose tag matches no known field. It stays null until one is
    /// seen, and every method that touches it checks for that null or passes it along.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<StreamParameters> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Finds this message by its position in the reflection file descriptor's message list, so
      // the index must follow the order of messages there.
      get { return global::Models.DataStream.DataStreamReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamParameters() {
    }

    /// <summary>
    /// Clones only the active kind, so the copy shares no nested message with the original; with
    /// case None the copy's oneof stays empty. other must not be null, since its case is read at
    /// once.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamParameters(StreamParameters other) : this() {
      switch (other.ParameterValuesCase) {
        case ParameterValuesOneofCase.Video:
          Video = other.Video.Clone();
          break;
        case ParameterValuesOneofCase.Audio:
          Audio = other.Audio.Clone();
          break;
        case ParameterValuesOneofCase.Metadata:
          Metadata = other.Metadata.Clone();
          break;
        case ParameterValuesOneofCase.RawData:
          RawData = other.RawData.Clone();
          break;
        case ParameterValuesOneofCase.Io:
          Io = other.Io.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public StreamParameters Clone() {
      return new StreamParameters(this);
    }

    /// <summary>Field number for the "video" field.</summary>
    public const int VideoFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.VideoReply Video {
      // Each kind's getter returns null when another kind, or none, is active. For example,
      // reading Audio while Video is set yields null rather than a failed cast.
      get { return parameterValuesCase_ == ParameterValuesOneofCase.Video ? (global::Models.DataStream.VideoReply) parameterValues_ : null; }
      set {
        // Every kind's setter writes the same shared slot. Setting Audio after Video drops the
        // Video payload, and assigning null to any kind clears the whole oneof, even when a
        // different kind was active.
        parameterValues_ = value;
        parameterValuesCase_ = value == null ? ParameterValuesOneofCase.None : ParameterValuesOneofCase.Video;
      }
    }

    /// <summary>Field number for the "audio" field.</summary>
    public const int AudioFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.AudioReply Audio {
      get { return parameterValuesCase_ == ParameterValuesOneofCase.Audio ? (global::Models.DataStream.AudioReply) parameterValues_ : null; }
      set {
        parameterValues_ = value;
        parameterValuesCase_ = value == null ? ParameterValuesOneofCase.None : ParameterValuesOneofCase.Audio;
      }
    }

    /// <summary>Field number for the "metadata" field.</summary>
    public const int MetadataFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.MetadataReply Metadata {
      get { return parameterValuesCase_ == ParameterValuesOneofCase.Metadata ? (global::Models.DataStream.MetadataReply) parameterValues_ : null; }
      set {
        parameterValues_ = value;
        parameterValuesCase_ = value == null ? ParameterValuesOneofCase.None : ParameterValuesOneofCase.Metadata;
      }
    }

    /// <summary>Field number for the "raw_data" field.</summary>
    public const int RawDataFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.RawDataReply RawData {
      get { return parameterValuesCase_ == ParameterValuesOneofCase.RawData ? (global::Models.DataStream.RawDataReply) parameterValues_ : null; }
      set {
        parameterValues_ = value;
        parameterValuesCase_ = value == null ? ParameterValuesOneofCase.None : ParameterValuesOneofCase.RawData;
      }
    }

    /// <summary>Field number for the "io" field.</summary>
    public const int IoFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.IoReply Io {
      get { return parameterValuesCase_ == ParameterValuesOneofCase.Io ? (global::Models.DataStream.IoReply) parameterValues_ : null; }
      set {
        parameterValues_ = value;
        parameterValuesCase_ = value == null ? ParameterValuesOneofCase.None : ParameterValuesOneofCase.Io;
      }
    }

    /// <summary>
    /// Holds the active kind's message, typed as object so all five kinds fit one slot;
    /// parameterValuesCase_ decides which cast is valid.
    /// </summary>
    private object parameterValues_;
    /// <summary>Enum of possible cases for the "parameterValues" oneof.</summary>
    public enum ParameterValuesOneofCase {
      /// <summary>
      /// Each non-None value equals its kind's field number; for example, RawData = 4 matches
      /// RawDataFieldNumber.
      /// </summary>
      None = 0,
      Video = 1,
      Audio = 2,
      Metadata = 3,
      RawData = 4,
      Io = 5,
    }
    private ParameterValuesOneofCase parameterValuesCase_ = ParameterValuesOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ParameterValuesOneofCase ParameterValuesCase {
      get { return parameterValuesCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearParameterValues() {
      // Resets the case and the slot together, so the getters return null and the old payload is
      // no longer referenced from here.
      parameterValuesCase_ = ParameterValuesOneofCase.None;
      parameterValues_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as StreamParameters);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(StreamParameters other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive kinds read as null on both sides, so only the active kind is really compared
      // here. The case check below then separates two messages that are both empty from ones that
      // differ in kind.
      if (!object.Equals(Video, other.Video)) return false;
      if (!object.Equals(Audio, other.Audio)) return false;
      if (!object.Equals(Metadata, other.Metadata)) return false;
      if (!object.Equals(RawData, other.RawData)) return false;
      if (!object.Equals(Io, other.Io)) return false;
      if (ParameterValuesCase != other.ParameterValuesCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Only one of these five lines can fire. Example: with Metadata set, hash = 1 ^
      // Metadata.GetHashCode() ^ 3; with nothing set and no unknown fields, hash = 1.
      if (parameterValuesCase_ == ParameterValuesOneofCase.Video) hash ^= Video.GetHashCode();
      if (parameterValuesCase_ == ParameterValuesOneofCase.Audio) hash ^= Audio.GetHashCode();
      if (parameterValuesCase_ == ParameterValuesOneofCase.Metadata) hash ^= Metadata.GetHashCode();
      if (parameterValuesCase_ == ParameterValuesOneofCase.RawData) hash ^= RawData.GetHashCode();
      if (parameterValuesCase_ == ParameterValuesOneofCase.Io) hash ^= Io.GetHashCode();
      hash ^= (int) parameterValuesCase_;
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
      // Each tag is (field << 3) | 2, giving 10, 18, 26, 34 and 42 for fields 1 to 5, all
      // length-delimited embedded messages. Because the case holds a single value, at most one of
      // these five blocks runs.
      if (parameterValuesCase_ == ParameterValuesOneofCase.Video) {
        output.WriteRawTag(10);
        output.WriteMessage(Video);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Audio) {
        output.WriteRawTag(18);
        output.WriteMessage(Audio);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Metadata) {
        output.WriteRawTag(26);
        output.WriteMessage(Metadata);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.RawData) {
        output.WriteRawTag(34);
        output.WriteMessage(RawData);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Io) {
        output.WriteRawTag(42);
        output.WriteMessage(Io);
      }
      // Unknown fields are written last, after the active kind, and are preserved byte for byte
      // from parsing.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Every field number here is below 16, so each tag fits in one byte; that byte is the 1
      // added to the length prefix and body from ComputeMessageSize.
      if (parameterValuesCase_ == ParameterValuesOneofCase.Video) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Video);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Audio) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Audio);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Metadata) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Metadata);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.RawData) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RawData);
      }
      if (parameterValuesCase_ == ParameterValuesOneofCase.Io) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Io);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(StreamParameters other) {
      if (other == null) {
        return;
      }
      // Nothing changes when other is empty. When other holds a different kind, this message's
      // getter for that kind returns null, so a new empty instance replaces the current kind and
      // then takes other's fields. When both hold the same kind, their fields merge. Example: this
      // holds Video and other holds Audio; afterwards this holds only a copy of other's Audio.
      switch (other.ParameterValuesCase) {
        case ParameterValuesOneofCase.Video:
          if (Video == null) {
            Video = new global::Models.DataStream.VideoReply();
          }
          Video.MergeFrom(other.Video);
          break;
        case ParameterValuesOneofCase.Audio:
          if (Audio == null) {
            Audio = new global::Models.DataStream.AudioReply();
          }
          Audio.MergeFrom(other.Audio);
          break;
        case ParameterValuesOneofCase.Metadata:
          if (Metadata == null) {
            Metadata = new global::Models.DataStream.MetadataReply();
          }
          Metadata.MergeFrom(other.Metadata);
          break;
        case ParameterValuesOneofCase.RawData:
          if (RawData == null) {
            RawData = new global::Models.DataStream.RawDataReply();
          }
          RawData.MergeFrom(other.RawData);
          break;
        case ParameterValuesOneofCase.Io:
          if (Io == null) {
            Io = new global::Models.DataStream.IoReply();
          }
          Io.MergeFrom(other.Io);
          break;
      }

      // Merges other's unknown fields into this message's set, creating the set if it is still
      // null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag yields 0 at the end of the input or of the current message's length limit, which
      // ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 closes a group, so returning here hands control back to whatever reader opened
      // that group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Tags other than the five known ones are kept with their data, so WriteTo can emit
            // them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            global::Models.DataStream.VideoReply subBuilder = new global::Models.DataStream.VideoReply();
            // A repeat of the active kind merges into the earlier value. A tag for a different
            // kind starts from empty, and the assignment that follows replaces the earlier kind,
            // so the last kind seen on the wire is the one kept.
            if (parameterValuesCase_ == ParameterValuesOneofCase.Video) {
              subBuilder.MergeFrom(Video);
            }
            input.ReadMessage(subBuilder);
            Video = subBuilder;
            break;
          }
          case 18: {
            global::Models.DataStream.AudioReply subBuilder = new global::Models.DataStream.AudioReply();
            // As with video, an audio field that appears again merges into the audio read before
            // it; any other active kind is replaced.
            if (parameterValuesCase_ == ParameterValuesOneofCase.Audio) {
              subBuilder.MergeFrom(Audio);
            }
            input.ReadMessage(subBuilder);
            Audio = subBuilder;
            break;
          }
          case 26: {
            global::Models.DataStream.MetadataReply subBuilder = new global::Models.DataStream.MetadataReply();
            if (parameterValuesCase_ == ParameterValuesOneofCase.Metadata) {
              subBuilder.MergeFrom(Metadata);
            }
            input.ReadMessage(subBuilder);
            Metadata = subBuilder;
            break;
          }
          case 34: {
            global::Models.DataStream.RawDataReply subBuilder = new global::Models.DataStream.RawDataReply();
            // As with the other kinds, a raw data field read again builds on the previous raw data
            // value instead of starting over.
            if (parameterValuesCase_ == ParameterValuesOneofCase.RawData) {
              subBuilder.MergeFrom(RawData);
            }
            input.ReadMessage(subBuilder);
            RawData = subBuilder;
            break;
          }
          case 42: {
            global::Models.DataStream.IoReply subBuilder = new global::Models.DataStream.IoReply();
            // As with the other kinds, an I/O field read again builds on the previous I/O value,
            // and the setter below makes I/O the active kind.
            if (parameterValuesCase_ == ParameterValuesOneofCase.Io) {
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

  #endregion

}

#endregion Designer generated code
