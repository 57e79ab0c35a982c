/*
 * Holds the parameters sent with a Register call and converts them to and from protobuf bytes. The
 * message carries two strings and four embedded messages: identifiers, a version and a wrapped
 * plugin-type list. Strings default to empty and reject null, while embedded messages stay null
 * until assigned. Writing, size calculation and hashing all skip empty strings and null messages,
 * so unset values never reach the wire. Parsing and MergeFrom merge embedded messages into any
 * existing instance, while strings take the newer non-empty value. Unrecognised fields are kept
 * for round trips.
 */
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace PluginLoader
{
  #region Messages
  /// <summary>
  /// Parameters used with the Register method in PluginLoader service
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class RegisterParameters : pb::IMessage<RegisterParameters>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Null until a tag outside fields 1 to 6, or a known field with an unexpected wire type, is
    /// parsed.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<RegisterParameters> Parser { get; } = new pb::MessageParser<RegisterParameters>(() => new RegisterParameters());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // The schema is read from position 12 of the shared types file descriptor, and that position
      // must match this message's place in that descriptor.
      get { return global::PluginLoader.TypesReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegisterParameters() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegisterParameters(RegisterParameters other) : this() {
      // Embedded messages are cloned when present and null stays null. Strings are assigned
      // directly, which is safe to share because .NET strings are immutable.
      clientId_ = other.clientId_ != null ? other.clientId_.Clone() : null;
      peer_ = other.peer_;
      name_ = other.name_;
      pluginTypes_ = other.pluginTypes_ != null ? other.pluginTypes_.Clone() : null;
      clientVersion_ = other.clientVersion_ != null ? other.clientVersion_.Clone() : null;
      sessionId_ = other.sessionId_ != null ? other.sessionId_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RegisterParameters Clone() {
      return new RegisterParameters(this);
    }

    /// <summary>Field number for the "client_id" field.</summary>
    public const int ClientIdFieldNumber = 1;
    private Models.Uuid clientId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Models.Uuid ClientId {
      get { return clientId_; }
      set {
        clientId_ = value;
      }
    }

    /// <summary>Field number for the "peer" field.</summary>
    public const int PeerFieldNumber = 2;
    /// <summary>
    /// The empty string stands for "unset": an empty Peer is not written, sized or hashed.
    /// </summary>
    private string peer_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Peer {
      get { return peer_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so Peer is never null and the Length
        // checks elsewhere cannot dereference null.
        peer_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 3;
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        // Same null guard as Peer, so Name.Length is always safe to read.
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "plugin_types" field.</summary>
    public const int PluginTypesFieldNumber = 4;
    /// <summary>
    /// Null means absent. It is written only when set and is created on demand while parsing or
    /// merging.
    /// </summary>
    private RemotePluginInfoListWrapper pluginTypes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public RemotePluginInfoListWrapper PluginTypes {
      get { return pluginTypes_; }
      set {
        pluginTypes_ = value;
      }
    }

    /// <summary>Field number for the "client_version" field.</summary>
    public const int ClientVersionFieldNumber = 5;
    private Models.Version clientVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Models.Version ClientVersion {
      get { return clientVersion_; }
      set {
        clientVersion_ = value;
      }
    }

    /// <summary>Field number for the "session_id" field.</summary>
    public const int SessionIdFieldNumber = 6;
    private Models.Uuid sessionId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Models.Uuid SessionId {
      get { return sessionId_; }
      set {
        sessionId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as RegisterParameters);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(RegisterParameters other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(ClientId, other.ClientId)) return false;
      // String != compares ordinal content. The embedded messages above and below compare by their
      // own Equals, with null equal only to null.
      if (Peer != other.Peer) return false;
      if (Name != other.Name) return false;
      if (!object.Equals(PluginTypes, other.PluginTypes)) return false;
      if (!object.Equals(ClientVersion, other.ClientVersion)) return false;
      if (!object.Equals(SessionId, other.SessionId)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Skips empty strings and null messages, as the writer does. A message holding only defaults
      // therefore hashes to 1 plus any unknown-field hash.
      int hash = 1;
      if (clientId_ != null) hash ^= ClientId.GetHashCode();
      if (Peer.Length != 0) hash ^= Peer.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (pluginTypes_ != null) hash ^= PluginTypes.GetHashCode();
      if (clientVersion_ != null) hash ^= ClientVersion.GetHashCode();
      if (sessionId_ != null) hash ^= SessionId.GetHashCode();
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
      // Fields are written in field-number order. Every tag is (number << 3) | 2 because strings
      // and embedded messages are both length-delimited; for example, field 3 gives 26 and field 6
      // gives 50.
      if (clientId_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(ClientId);
      }
      // An empty Peer is omitted, so a reader keeps its own default empty string.
      if (Peer.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Peer);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Name);
      }
      if (pluginTypes_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(PluginTypes);
      }
      if (clientVersion_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(ClientVersion);
      }
      if (sessionId_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(SessionId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (clientId_ != null) {
        // Each present field costs one tag byte plus its length-prefixed body. A Peer of "abc"
        // adds 1 + 1 + 3 = 5 bytes, since ComputeStringSize counts the UTF-8 length and its
        // prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientId);
      }
      if (Peer.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Peer);
      }
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (pluginTypes_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PluginTypes);
      }
      if (clientVersion_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ClientVersion);
      }
      if (sessionId_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SessionId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(RegisterParameters other) {
      // A null source is ignored.
      if (other == null) {
        return;
      }
      // Embedded messages from other are merged into this instance's own object, creating an empty
      // one first when absent. Other's object is never stored here, and nested fields combine
      // rather than being replaced.
      if (other.clientId_ != null) {
        if (clientId_ == null) {
          ClientId = new Models.Uuid();
        }
        ClientId.MergeFrom(other.ClientId);
      }
      // A string overwrites only when other's value is non-empty, so merging cannot clear Peer or
      // Name back to empty.
      if (other.Peer.Length != 0) {
        Peer = other.Peer;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.pluginTypes_ != null) {
        if (pluginTypes_ == null) {
          PluginTypes = new RemotePluginInfoListWrapper();
        }
        PluginTypes.MergeFrom(other.PluginTypes);
      }
      if (other.clientVersion_ != null) {
        if (clientVersion_ == null) {
          ClientVersion = new Models.Version();
        }
        ClientVersion.MergeFrom(other.ClientVersion);
      }
      if (other.sessionId_ != null) {
        if (sessionId_ == null) {
          SessionId = new Models.Uuid();
        }
        SessionId.MergeFrom(other.SessionId);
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
      // Each pass handles one field. Fields may arrive in any order, and repeats are allowed.
      while ((tag = input.ReadTag()) != 0) {
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Unrecognised tags are stored for round trips instead of being skipped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Reusing an existing ClientId makes a repeated field 1 merge into the earlier value
            // rather than replace it.
            if (clientId_ == null) {
              ClientId = new Models.Uuid();
            }
            input.ReadMessage(ClientId);
            break;
          }
          case 18: {
            // A repeated Peer simply overwrites, so the last occurrence wins.
            Peer = input.ReadString();
            break;
          }
          case 26: {
            Name = input.ReadString();
            break;
          }
          case 34: {
            // Same create-then-merge rule as ClientId, so repeated plugin-type entries are merged
            // into one wrapper.
            if (pluginTypes_ == null) {
              PluginTypes = new RemotePluginInfoListWrapper();
            }
            input.ReadMessage(PluginTypes);
            break;
          }
          case 42: {
            // A ClientVersion already present, from an earlier occurrence or a prior merge,
            // receives the parsed fields on top.
            if (clientVersion_ == null) {
              ClientVersion = new Models.Version();
            }
            input.ReadMessage(ClientVersion);
            break;
          }
          case 50: {
            // Same create-then-merge rule for SessionId under tag 50.
            if (sessionId_ == null) {
              SessionId = new Models.Uuid();
            }
            input.ReadMessage(SessionId);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
