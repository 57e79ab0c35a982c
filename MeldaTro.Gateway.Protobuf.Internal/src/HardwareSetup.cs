/*
 * Protobuf message that carries two repeated lists of sub-messages, hardware nodes as field 1 and
 * media channels as field 2, and keeps any fields it does not recognize. Parsing through Parser or
 * MergeFrom(CodedInputStream) goes to InternalMergeFrom, which reads tags and sends each one to
 * the matching list or to the unknown-field set. Serializing through WriteTo goes to
 * InternalWriteTo, which writes nodes, then channels, then unknown fields. CalculateSize walks the
 * same three parts. Equals and GetHashCode also cover those three parts.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace MeldaTro.Gateway.Protobuf.Internal {

  #region Messages
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class HardwareSetup : pb::IMessage<HardwareSetup>, pb::IDeepCloneable<HardwareSetup>, pb::IBufferMessage {
    /// <summary>
    /// The factory gives each parse a fresh, empty instance, and the input is then merged into it.
    /// </summary>
    private static readonly pb::MessageParser<HardwareSetup> _parser = new pb::MessageParser<HardwareSetup>(() => new HardwareSetup());
    /// <summary>
    /// This stays null until an unrecognized tag is read, or until it is copied or merged from
    /// another message. Writing, sizing and hashing all check for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<HardwareSetup> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // This message is entry 0 in the generated file descriptor's message list.
      get { return global::MeldaTro.Gateway.Protobuf.Internal.HardwareSetupReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HardwareSetup() {
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HardwareSetup(HardwareSetup other) : this() {
      // RepeatedField.Clone clones each message element, so the copy shares no nodes or channels
      // with the source.
      nodes_ = other.nodes_.Clone();
      mediaChannels_ = other.mediaChannels_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public HardwareSetup Clone() {
      return new HardwareSetup(this);
    }

    /// <summary>Field number for the "nodes" field.</summary>
    public const int NodesFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field number 1 shifted left by three bits, OR'd with wire type 2 for
    /// length-delimited data: (1 &lt;&lt; 3) | 2 = 10.
    /// </summary>
    private static readonly pb::FieldCodec<global::MeldaTro.Gateway.Protobuf.Internal.HardwareNode> _repeated_nodes_codec
        = pb::FieldCodec.ForMessage(10, global::MeldaTro.Gateway.Protobuf.Internal.HardwareNode.Parser);
    private readonly pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.HardwareNode> nodes_ = new pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.HardwareNode>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.HardwareNode> Nodes {
      get { return nodes_; }
    }

    /// <summary>Field number for the "media_channels" field.</summary>
    public const int MediaChannelsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is (2 &lt;&lt; 3) | 2, which is field 2 with the length-delimited wire type.
    /// </summary>
    private static readonly pb::FieldCodec<global::MeldaTro.Gateway.Protobuf.Internal.MediaChannel> _repeated_mediaChannels_codec
        = pb::FieldCodec.ForMessage(18, global::MeldaTro.Gateway.Protobuf.Internal.MediaChannel.Parser);
    private readonly pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.MediaChannel> mediaChannels_ = new pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.MediaChannel>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::MeldaTro.Gateway.Protobuf.Internal.MediaChannel> MediaChannels {
      get { return mediaChannels_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as HardwareSetup);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(HardwareSetup other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lists compare element by element and in order, so the same nodes in a different order are
      // not equal.
      if(!nodes_.Equals(other.nodes_)) return false;
      if(!mediaChannels_.Equals(other.mediaChannels_)) return false;
      // The static object.Equals treats two null unknown-field sets as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash XORs the hashes of both lists and of any unknown fields into a seed of 1.
      int hash = 1;
      hash ^= nodes_.GetHashCode();
      hash ^= mediaChannels_.GetHashCode();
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
      // WriteRawMessage calls back into InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, and unknown fields are written last.
      nodes_.WriteTo(ref output, _repeated_nodes_codec);
      mediaChannels_.WriteTo(ref output, _repeated_mediaChannels_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The result must match the bytes that InternalWriteTo writes, because callers use it to
      // size buffers and length prefixes.
      int size = 0;
      size += nodes_.CalculateSize(_repeated_nodes_codec);
      size += mediaChannels_.CalculateSize(_repeated_mediaChannels_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(HardwareSetup other) {
      if (other == null) {
        return;
      }
      // Repeated fields are appended, not replaced. For example, 2 nodes merged with 3 gives 5
      // nodes.
      nodes_.Add(other.nodes_);
      mediaChannels_.Add(other.mediaChannels_);
      // MergeFrom allocates a set when only the other message has unknown fields, and returns the
      // current set when the other has none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls back into InternalMergeFrom. Because fields are appended onto
      // existing content, merging into a non-empty message adds to its lists.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // The low three bits hold the wire type, and 4 marks an end-group. Returning here hands
        // control back to the reader of the enclosing group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // A tag that matches neither field is kept, so it survives a round trip through this
            // message.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Each occurrence of tag 10 adds one parsed node, so nodes repeated in the input all
            // accumulate in the list.
            nodes_.AddEntriesFrom(ref input, _repeated_nodes_codec);
            break;
          }
          case 18: {
            // Media channels build up in the same way, one entry per tag-18 occurrence, in the
            // order they were read.
            mediaChannels_.AddEntriesFrom(ref input, _repeated_mediaChannels_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}
