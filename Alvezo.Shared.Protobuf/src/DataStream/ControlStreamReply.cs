/*
 * Holds a reply that carries at most one control payload, a StreamParameters message under field
 * 1, and converts it to and from the protobuf wire format. The payload and its kind live together
 * in controlType_ and controlTypeCase_. Every accessor, copy, equality, size and serialization
 * step branches on the case value, not on a null check. Writing goes from WriteTo into
 * InternalWriteTo, and reading goes from MergeFrom(CodedInputStream) into InternalMergeFrom.
 * CalculateSize must agree byte for byte with what InternalWriteTo emits, and unrecognized fields
 * are kept and written back after the known one.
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
  public sealed class ControlStreamReply : pb::IMessage<ControlStreamReply>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One shared parser serves every parse; its factory hands it a fresh, empty reply to fill each
    /// time.
    /// </summary>
    private static readonly pb::MessageParser<ControlStreamReply> _parser = new pb::MessageParser<ControlStreamReply>(() => new ControlStreamReply());
    /// <summary>
    /// Keeps fields read from the wire whose tag matches no known field. It stays null until one is
    /// seen, and every method that touches it checks for that null or passes it along.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ControlStreamReply> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Finds this message by its position in the reflection file descriptor's message list, so
      // the index must follow the order of messages there.
      get { return global::Models.DataStream.DataStreamReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ControlStreamReply() {
    }

    /// <summary>
    /// Makes a deep copy: the active payload is cloned rather than shared, and with case None
    /// nothing is copied. other must not be null, since its case is read at once.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ControlStreamReply(ControlStreamReply other) : this() {
      switch (other.ControlTypeCase) {
        case ControlTypeOneofCase.Parameters:
          Parameters = other.Parameters.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ControlStreamReply Clone() {
      return new ControlStreamReply(this);
    }

    /// <summary>Field number for the "parameters" field.</summary>
    public const int ParametersFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.DataStream.StreamParameters Parameters {
      // Returns null unless Parameters is the active case, so only ControlTypeCase tells an unset
      // oneof apart from a missing payload.
      get { return controlTypeCase_ == ControlTypeOneofCase.Parameters ? (global::Models.DataStream.StreamParameters) controlType_ : null; }
      // Assigning null clears the oneof back to None. Any other value becomes the active payload
      // and is stored by reference, without a copy.
      set {
        controlType_ = value;
        controlTypeCase_ = value == null ? ControlTypeOneofCase.None : ControlTypeOneofCase.Parameters;
      }
    }

    /// <summary>
    /// Holds whichever payload is active, typed as object so every oneof member can share one slot;
    /// only controlTypeCase_ says how to cast it.
    /// </summary>
    private object controlType_;
    /// <summary>Enum of possible cases for the "controlType" oneof.</summary>
    public enum ControlTypeOneofCase {
      None = 0,
      Parameters = 1,
    }
    private ControlTypeOneofCase controlTypeCase_ = ControlTypeOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ControlTypeOneofCase ControlTypeCase {
      get { return controlTypeCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearControlType() {
      controlTypeCase_ = ControlTypeOneofCase.None;
      controlType_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as ControlStreamReply);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ControlStreamReply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // An inactive Parameters reads as null on both sides, so two empty replies pass this check
      // and are then told apart only by case and unknown fields.
      if (!object.Equals(Parameters, other.Parameters)) return false;
      if (ControlTypeCase != other.ControlTypeCase) return false;
      // The static object.Equals treats two null unknown-field sets as equal, so messages that
      // never saw an unknown field still compare equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Example: with Parameters set, hash = 1 ^ Parameters.GetHashCode() ^ 1; with nothing set
      // and no unknown fields, hash = 1 ^ 0 = 1.
      if (controlTypeCase_ == ControlTypeOneofCase.Parameters) hash ^= Parameters.GetHashCode();
      hash ^= (int) controlTypeCase_;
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
      if (controlTypeCase_ == ControlTypeOneofCase.Parameters) {
        // Tag 10 is (1 << 3) | 2, meaning field 1 with wire type 2, a length-prefixed embedded
        // message.
        output.WriteRawTag(10);
        output.WriteMessage(Parameters);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (controlTypeCase_ == ControlTypeOneofCase.Parameters) {
        // Counts one byte for tag 10, plus the length prefix and body from ComputeMessageSize.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Parameters);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ControlStreamReply other) {
      if (other == null) {
        return;
      }
      // Only a payload that is set in other has any effect, and an empty other leaves this payload
      // alone. If this reply already holds Parameters, the two merge field by field; otherwise a
      // fresh, empty instance receives other's fields.
      switch (other.ControlTypeCase) {
        case ControlTypeOneofCase.Parameters:
          if (Parameters == null) {
            Parameters = new global::Models.DataStream.StreamParameters();
          }
          Parameters.MergeFrom(other.Parameters);
          break;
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
            // Unrecognized tags are kept together with their data, so a later WriteTo writes them
            // out again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            global::Models.DataStream.StreamParameters subBuilder = new global::Models.DataStream.StreamParameters();
            // If field 1 appears more than once on the wire, the earlier value is copied in first,
            // so later occurrences merge into it instead of replacing it.
            if (controlTypeCase_ == ControlTypeOneofCase.Parameters) {
              subBuilder.MergeFrom(Parameters);
            }
            input.ReadMessage(subBuilder);
            Parameters = subBuilder;
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
