/*
 * Holds the reply to one plugin command as a protobuf message. It carries a status code, an info
 * text, a message id and at most one typed result, chosen from a oneof named Content. Every oneof
 * member lives in the shared pair content_ and contentCase_, so setting one member replaces
 * whatever member was there before, and each getter checks the case before it casts. Writing goes
 * through InternalWriteTo and CalculateSize, which must agree branch for branch. Reading goes
 * through InternalMergeFrom, which sends each wire tag to a setter and keeps tags it has no case
 * for in _unknownFields, so they are written back out unchanged.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PluginLoader {

  #region Messages
  /// <summary>
  /// The debugger shows the result of ToString, which is the JSON diagnostic text built further
  /// down, so a watch window lists field values instead of the bare type name.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PluginCommandReturnValue : pb::IMessage<PluginCommandReturnValue>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory lambda builds an empty instance for every parse. The one static parser is shared
    /// by every caller that goes through the Parser property.
    /// </summary>
    private static readonly pb::MessageParser<PluginCommandReturnValue> _parser = new pb::MessageParser<PluginCommandReturnValue>(() => new PluginCommandReturnValue());
    /// <summary>
    /// Stays null until a parse meets a tag that no case handles, such as any field numbered 17.
    /// From then on it holds those raw fields, so InternalWriteTo and CalculateSize emit them
    /// again, and Equals and GetHashCode take them into account.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PluginCommandReturnValue> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 selects the second message type in the Commands file descriptor. The position of
      // this message in that list is the only link between the two, so reordering the messages
      // there would point this property at a different type.
      get { return global::PluginLoader.CommandsReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // The interface form returns the same static descriptor, so code that only holds an IMessage
      // reaches the same schema object.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PluginCommandReturnValue() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PluginCommandReturnValue(PluginCommandReturnValue other) : this() {
      // These three fields are always copied whether or not they hold defaults. Strings are
      // immutable, so sharing the reference means the copy never sees later changes made to the
      // source.
      status_ = other.status_;
      infoMessage_ = other.infoMessage_;
      messageId_ = other.messageId_;
      // Only the member named by the source's ContentCase is copied. With None, no branch runs and
      // the copy's oneof stays empty, exactly like a new instance.
      switch (other.ContentCase) {
        case ContentOneofCase.ReturnValueString:
          ReturnValueString = other.ReturnValueString;
          break;
        case ContentOneofCase.ReturnValueGuid:
          // Message-typed members go through their own Clone instead of sharing the reference, so
          // edits to the copy's sub-message are not made on the source's object.
          ReturnValueGuid = other.ReturnValueGuid.Clone();
          break;
        case ContentOneofCase.ReturnValueRemotePluginInfo:
          ReturnValueRemotePluginInfo = other.ReturnValueRemotePluginInfo.Clone();
          break;
        case ContentOneofCase.ReturnValueListString:
          ReturnValueListString = other.ReturnValueListString.Clone();
          break;
        case ContentOneofCase.ReturnValueListGuid:
          ReturnValueListGuid = other.ReturnValueListGuid.Clone();
          break;
        case ContentOneofCase.ReturnValueListRemotePluginInfo:
          ReturnValueListRemotePluginInfo = other.ReturnValueListRemotePluginInfo.Clone();
          break;
        case ContentOneofCase.ReturnValueDictGuidType:
          ReturnValueDictGuidType = other.ReturnValueDictGuidType.Clone();
          break;
        case ContentOneofCase.ReturnValueDictGuidString:
          ReturnValueDictGuidString = other.ReturnValueDictGuidString.Clone();
          break;
        case ContentOneofCase.ReturnValueBoolean:
          ReturnValueBoolean = other.ReturnValueBoolean;
          break;
        case ContentOneofCase.ReturnValueBytes:
          // ByteString is immutable, so the same instance is assigned without cloning, just as
          // with the string, bool, enum and uint members.
          ReturnValueBytes = other.ReturnValueBytes;
          break;
        case ContentOneofCase.ReturnValueInputState:
          ReturnValueInputState = other.ReturnValueInputState;
          break;
        case ContentOneofCase.ReturnValueOutputState:
          ReturnValueOutputState = other.ReturnValueOutputState;
          break;
        case ContentOneofCase.ReturnValueListImageStreamInfo:
          ReturnValueListImageStreamInfo = other.ReturnValueListImageStreamInfo.Clone();
          break;
        case ContentOneofCase.ReturnValueGetPublicFileResult:
          ReturnValueGetPublicFileResult = other.ReturnValueGetPublicFileResult.Clone();
          break;
        case ContentOneofCase.ReturnValuePluginInstanceDescriptor:
          ReturnValuePluginInstanceDescriptor = other.ReturnValuePluginInstanceDescriptor.Clone();
          break;
        case ContentOneofCase.ReturnValueCameraFeedback:
          ReturnValueCameraFeedback = other.ReturnValueCameraFeedback.Clone();
          break;
        case ContentOneofCase.ReturnValueConfigUpdated:
          ReturnValueConfigUpdated = other.ReturnValueConfigUpdated.Clone();
          break;
        case ContentOneofCase.ReturnAutoConfigureResult:
          ReturnAutoConfigureResult = other.ReturnAutoConfigureResult.Clone();
          break;
        case ContentOneofCase.ReturnValueUint32:
          ReturnValueUint32 = other.ReturnValueUint32;
          break;
        case ContentOneofCase.ReturnValueRequestModuleDataStreamReply:
          ReturnValueRequestModuleDataStreamReply = other.ReturnValueRequestModuleDataStreamReply.Clone();
          break;
        case ContentOneofCase.ReturnValueGetExtensionSchemas:
          ReturnValueGetExtensionSchemas = other.ReturnValueGetExtensionSchemas.Clone();
          break;
      }

      // Unknown fields are carried over as well, so a clone writes the same bytes as its source
      // and compares equal to it.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PluginCommandReturnValue Clone() {
      // Delegates to the copy constructor above, so a clone follows the same per-member copying
      // rules.
      return new PluginCommandReturnValue(this);
    }

    /// <summary>Field number for the "Status" field.</summary>
    public const int StatusFieldNumber = 1;
    /// <summary>
    /// Success is enum value 0, which is also what an absent field decodes to. InternalWriteTo and
    /// CalculateSize skip Status when it holds Success, so a successful reply carries no status
    /// bytes at all.
    /// </summary>
    private global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus status_ = global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus Status {
      get { return status_; }
      set {
        // Any int cast to the enum is accepted here, including numbers that have no named value.
        // Such a number is written as given.
        status_ = value;
      }
    }

    /// <summary>Field number for the "InfoMessage" field.</summary>
    public const int InfoMessageFieldNumber = 2;
    /// <summary>
    /// The empty string is the default and also what "not sent" looks like, because the field is
    /// left off the wire whenever its length is 0.
    /// </summary>
    private string infoMessage_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string InfoMessage {
      get { return infoMessage_; }
      set {
        // ProtoPreconditions.CheckNotNull throws ArgumentNullException for null. Assign "" to
        // empty the text instead.
        infoMessage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "MessageId" field.</summary>
    public const int MessageIdFieldNumber = 3;
    /// <summary>
    /// 0 is the default and is never written, so a reader cannot tell a MessageId of 0 from one
    /// that was never set.
    /// </summary>
    private uint messageId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint MessageId {
      get { return messageId_; }
      set {
        messageId_ = value;
      }
    }

    /// <summary>Field number for the "ReturnValueString" field.</summary>
    public const int ReturnValueStringFieldNumber = 4;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ReturnValueString {
      // Returns "" when another member or no member is active, never null. HasReturnValueString is
      // the only way to tell an explicitly stored empty string from an unset one.
      get { return HasReturnValueString ? (string) content_ : ""; }
      set {
        // Null throws instead of clearing; use ClearReturnValueString or ClearContent to drop the
        // value. Setting it discards any other active member; for example, a stored
        // ReturnValueUint32 of 5 is replaced and ContentCase becomes ReturnValueString.
        content_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        contentCase_ = ContentOneofCase.ReturnValueString;
      }
    }
    /// <summary>Gets whether the "ReturnValueString" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueString {
      // Depends only on the case tag, not on content_, so it stays true after an empty string is
      // stored.
      get { return contentCase_ == ContentOneofCase.ReturnValueString; }
    }
    /// <summary>Clears the value of the "ReturnValueString" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueString() {
      // Clears only when this member is active. Calling it while, say, ReturnValueBoolean is set
      // leaves that boolean in place.
      if (HasReturnValueString) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueGuid" field.</summary>
    public const int ReturnValueGuidFieldNumber = 5;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.Uuid ReturnValueGuid {
      // Returns null whenever another member is active, even though content_ then holds an object,
      // because the case test comes before the cast.
      get { return contentCase_ == ContentOneofCase.ReturnValueGuid ? (global::Models.Uuid) content_ : null; }
      set {
        content_ = value;
        // Unlike the string setter, this one accepts null. Null resets the case to None and leaves
        // content_ null, so the whole oneof is emptied, whichever member was active before.
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueGuid;
      }
    }

    /// <summary>Field number for the "ReturnValueRemotePluginInfo" field.</summary>
    public const int ReturnValueRemotePluginInfoFieldNumber = 6;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Models.PluginLoader.RemotePluginInfo ReturnValueRemotePluginInfo {
      get { return contentCase_ == ContentOneofCase.ReturnValueRemotePluginInfo ? (global::Models.PluginLoader.RemotePluginInfo) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueRemotePluginInfo;
      }
    }

    /// <summary>Field number for the "ReturnValueListString" field.</summary>
    public const int ReturnValueListStringFieldNumber = 7;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.StringListWrapper ReturnValueListString {
      // Follows the same pattern as the other message members: the getter returns null unless this
      // case is active, and a null assignment empties the oneof.
      get { return contentCase_ == ContentOneofCase.ReturnValueListString ? (global::PluginLoader.StringListWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueListString;
      }
    }

    /// <summary>Field number for the "ReturnValueListGuid" field.</summary>
    public const int ReturnValueListGuidFieldNumber = 8;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.GuidListWrapper ReturnValueListGuid {
      get { return contentCase_ == ContentOneofCase.ReturnValueListGuid ? (global::PluginLoader.GuidListWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueListGuid;
      }
    }

    /// <summary>Field number for the "ReturnValueListRemotePluginInfo" field.</summary>
    public const int ReturnValueListRemotePluginInfoFieldNumber = 9;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.RemotePluginInfoListWrapper ReturnValueListRemotePluginInfo {
      get { return contentCase_ == ContentOneofCase.ReturnValueListRemotePluginInfo ? (global::PluginLoader.RemotePluginInfoListWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueListRemotePluginInfo;
      }
    }

    /// <summary>Field number for the "ReturnValueDictGuidType" field.</summary>
    public const int ReturnValueDictGuidTypeFieldNumber = 10;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.GuidTypeDictWrapper ReturnValueDictGuidType {
      get { return contentCase_ == ContentOneofCase.ReturnValueDictGuidType ? (global::PluginLoader.GuidTypeDictWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueDictGuidType;
      }
    }

    /// <summary>Field number for the "ReturnValueDictGuidString" field.</summary>
    public const int ReturnValueDictGuidStringFieldNumber = 11;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.GuidStringDictWrapper ReturnValueDictGuidString {
      get { return contentCase_ == ContentOneofCase.ReturnValueDictGuidString ? (global::PluginLoader.GuidStringDictWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueDictGuidString;
      }
    }

    /// <summary>Field number for the "ReturnValueBoolean" field.</summary>
    public const int ReturnValueBooleanFieldNumber = 12;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool ReturnValueBoolean {
      // Returns false when the member is unset, so a false from the getter does not prove that
      // false was sent; check HasReturnValueBoolean for that.
      get { return HasReturnValueBoolean ? (bool) content_ : false; }
      set {
        // The bool is boxed into content_. Storing false still sets the case, so an explicit false
        // is written to the wire and survives a round trip.
        content_ = value;
        contentCase_ = ContentOneofCase.ReturnValueBoolean;
      }
    }
    /// <summary>Gets whether the "ReturnValueBoolean" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueBoolean {
      // True after an explicit false is stored, which is what separates it from the unset state.
      get { return contentCase_ == ContentOneofCase.ReturnValueBoolean; }
    }
    /// <summary>Clears the value of the "ReturnValueBoolean" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueBoolean() {
      if (HasReturnValueBoolean) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueBytes" field.</summary>
    public const int ReturnValueBytesFieldNumber = 13;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pb::ByteString ReturnValueBytes {
      // ByteString.Empty is the fallback for an inactive member, so callers never receive null
      // from this getter.
      get { return HasReturnValueBytes ? (pb::ByteString) content_ : pb::ByteString.Empty; }
      set {
        // Null throws, as with the string member. An empty ByteString is accepted and still marks
        // the case as set.
        content_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        contentCase_ = ContentOneofCase.ReturnValueBytes;
      }
    }
    /// <summary>Gets whether the "ReturnValueBytes" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueBytes {
      // Depends only on the case, so it stays true for a stored empty ByteString.
      get { return contentCase_ == ContentOneofCase.ReturnValueBytes; }
    }
    /// <summary>Clears the value of the "ReturnValueBytes" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueBytes() {
      if (HasReturnValueBytes) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueInputState" field.</summary>
    public const int ReturnValueInputStateFieldNumber = 14;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Enums.DigitalInputState ReturnValueInputState {
      // Low is the value given back when the member is not active, so, as with the bool, reading
      // Low does not show whether it was sent.
      get { return HasReturnValueInputState ? (global::PluginLoader.Enums.DigitalInputState) content_ : global::PluginLoader.Enums.DigitalInputState.Low; }
      set {
        content_ = value;
        contentCase_ = ContentOneofCase.ReturnValueInputState;
      }
    }
    /// <summary>Gets whether the "ReturnValueInputState" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueInputState {
      get { return contentCase_ == ContentOneofCase.ReturnValueInputState; }
    }
    /// <summary>Clears the value of the "ReturnValueInputState" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueInputState() {
      if (HasReturnValueInputState) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueOutputState" field.</summary>
    public const int ReturnValueOutputStateFieldNumber = 15;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Enums.DigitalOutputState ReturnValueOutputState {
      // Open is the fallback when this member is not active. HasReturnValueOutputState is what
      // shows whether it was actually set.
      get { return HasReturnValueOutputState ? (global::PluginLoader.Enums.DigitalOutputState) content_ : global::PluginLoader.Enums.DigitalOutputState.Open; }
      set {
        content_ = value;
        contentCase_ = ContentOneofCase.ReturnValueOutputState;
      }
    }
    /// <summary>Gets whether the "ReturnValueOutputState" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueOutputState {
      get { return contentCase_ == ContentOneofCase.ReturnValueOutputState; }
    }
    /// <summary>Clears the value of the "ReturnValueOutputState" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueOutputState() {
      if (HasReturnValueOutputState) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueListImageStreamInfo" field.</summary>
    public const int ReturnValueListImageStreamInfoFieldNumber = 16;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.ImageStreamInfoListWrapper ReturnValueListImageStreamInfo {
      get { return contentCase_ == ContentOneofCase.ReturnValueListImageStreamInfo ? (global::PluginLoader.ImageStreamInfoListWrapper) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueListImageStreamInfo;
      }
    }

    /// <summary>Field number for the "ReturnValueGetPublicFileResult" field.</summary>
    public const int ReturnValueGetPublicFileResultFieldNumber = 18;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.GetPublicFileResult ReturnValueGetPublicFileResult {
      // Field number 18 follows 16 here; no member of this oneof uses 17.
      get { return contentCase_ == ContentOneofCase.ReturnValueGetPublicFileResult ? (global::PluginLoader.GetPublicFileResult) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueGetPublicFileResult;
      }
    }

    /// <summary>Field number for the "ReturnValuePluginInstanceDescriptor" field.</summary>
    public const int ReturnValuePluginInstanceDescriptorFieldNumber = 19;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.Plugins.PluginInstanceDescriptor ReturnValuePluginInstanceDescriptor {
      get { return contentCase_ == ContentOneofCase.ReturnValuePluginInstanceDescriptor ? (global::PluginLoader.Plugins.PluginInstanceDescriptor) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValuePluginInstanceDescriptor;
      }
    }

    /// <summary>Field number for the "ReturnValueCameraFeedback" field.</summary>
    public const int ReturnValueCameraFeedbackFieldNumber = 20;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.ReturnValueCameraFeedback ReturnValueCameraFeedback {
      // The property and its type share the name ReturnValueCameraFeedback, so the type is written
      // with its full namespace to keep the two apart.
      get { return contentCase_ == ContentOneofCase.ReturnValueCameraFeedback ? (global::PluginLoader.ReturnValueCameraFeedback) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueCameraFeedback;
      }
    }

    /// <summary>Field number for the "ReturnValueConfigUpdated" field.</summary>
    public const int ReturnValueConfigUpdatedFieldNumber = 21;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.ConfigUpdated ReturnValueConfigUpdated {
      get { return contentCase_ == ContentOneofCase.ReturnValueConfigUpdated ? (global::PluginLoader.ConfigUpdated) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueConfigUpdated;
      }
    }

    /// <summary>Field number for the "ReturnAutoConfigureResult" field.</summary>
    public const int ReturnAutoConfigureResultFieldNumber = 22;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.AutoConfigureResult ReturnAutoConfigureResult {
      get { return contentCase_ == ContentOneofCase.ReturnAutoConfigureResult ? (global::PluginLoader.AutoConfigureResult) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnAutoConfigureResult;
      }
    }

    /// <summary>Field number for the "ReturnValueUint32" field.</summary>
    public const int ReturnValueUint32FieldNumber = 23;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public uint ReturnValueUint32 {
      // Gives 0 when unset, so check HasReturnValueUint32 to tell a stored 0 from an absent value.
      get { return HasReturnValueUint32 ? (uint) content_ : 0; }
      set {
        // A stored 0 still sets the case and is written to the wire as the two-byte tag plus one
        // value byte.
        content_ = value;
        contentCase_ = ContentOneofCase.ReturnValueUint32;
      }
    }
    /// <summary>Gets whether the "ReturnValueUint32" field is set</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool HasReturnValueUint32 {
      get { return contentCase_ == ContentOneofCase.ReturnValueUint32; }
    }
    /// <summary>Clears the value of the "ReturnValueUint32" field</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearReturnValueUint32() {
      if (HasReturnValueUint32) {
        ClearContent();
      }
    }

    /// <summary>Field number for the "ReturnValueRequestModuleDataStreamReply" field.</summary>
    public const int ReturnValueRequestModuleDataStreamReplyFieldNumber = 24;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.RequestModuleDataStreamReply ReturnValueRequestModuleDataStreamReply {
      get { return contentCase_ == ContentOneofCase.ReturnValueRequestModuleDataStreamReply ? (global::PluginLoader.RequestModuleDataStreamReply) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueRequestModuleDataStreamReply;
      }
    }

    /// <summary>Field number for the "ReturnValueGetExtensionSchemas" field.</summary>
    public const int ReturnValueGetExtensionSchemasFieldNumber = 25;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::PluginLoader.ExtensionSchemaList ReturnValueGetExtensionSchemas {
      get { return contentCase_ == ContentOneofCase.ReturnValueGetExtensionSchemas ? (global::PluginLoader.ExtensionSchemaList) content_ : null; }
      set {
        content_ = value;
        contentCase_ = value == null ? ContentOneofCase.None : ContentOneofCase.ReturnValueGetExtensionSchemas;
      }
    }

    /// <summary>
    /// Holds the active member's value, boxed when it is a bool, enum or uint. Its runtime type
    /// only means something together with contentCase_, so every setter writes both and every
    /// getter tests the case first.
    /// </summary>
    private object content_;
    /// <summary>Enum of possible cases for the "Content" oneof.</summary>
    public enum ContentOneofCase {
      /// <summary>
      /// None (0) means no member is set. The other values equal the field numbers, so ContentCase
      /// can be compared with the FieldNumber constants; for example, ReturnValueGuid is 5, the
      /// same as ReturnValueGuidFieldNumber.
      /// </summary>
      None = 0,
      ReturnValueString = 4,
      ReturnValueGuid = 5,
      ReturnValueRemotePluginInfo = 6,
      ReturnValueListString = 7,
      ReturnValueListGuid = 8,
      ReturnValueListRemotePluginInfo = 9,
      ReturnValueDictGuidType = 10,
      ReturnValueDictGuidString = 11,
      ReturnValueBoolean = 12,
      ReturnValueBytes = 13,
      ReturnValueInputState = 14,
      ReturnValueOutputState = 15,
      ReturnValueListImageStreamInfo = 16,
      /// <summary>
      /// 17 is absent both here and in the parser's switch, so a field 17 arriving on the wire is
      /// kept among the unknown fields instead of being read into the oneof.
      /// </summary>
      ReturnValueGetPublicFileResult = 18,
      ReturnValuePluginInstanceDescriptor = 19,
      ReturnValueCameraFeedback = 20,
      ReturnValueConfigUpdated = 21,
      ReturnAutoConfigureResult = 22,
      ReturnValueUint32 = 23,
      ReturnValueRequestModuleDataStreamReply = 24,
      ReturnValueGetExtensionSchemas = 25,
    }
    /// <summary>
    /// Starts at None, so a new instance has no result and every typed getter returns its fallback
    /// value.
    /// </summary>
    private ContentOneofCase contentCase_ = ContentOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ContentOneofCase ContentCase {
      // Read-only; the case changes only through the member setters, the Clear methods and
      // parsing.
      get { return contentCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void ClearContent() {
      // Resets both halves of the oneof together. If content_ were left set, the old object would
      // stay reachable even though no getter returns it.
      contentCase_ = ContentOneofCase.None;
      content_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns any object that is not a PluginCommandReturnValue, including null, into
      // null, which the typed overload reports as unequal.
      return Equals(other as PluginCommandReturnValue);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PluginCommandReturnValue other) {
      // Null is checked first. The reference test that follows is a shortcut that skips the
      // field-by-field comparison when both sides are the same object.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Status != other.Status) return false;
      // Plain string comparison, so "" and an unset InfoMessage are equal, matching the wire,
      // where neither is written.
      if (InfoMessage != other.InfoMessage) return false;
      if (MessageId != other.MessageId) return false;
      // Each oneof getter returns its fallback value when inactive. Comparing every one of them
      // therefore compares only the active members, with fallback values matching on every other
      // line.
      if (ReturnValueString != other.ReturnValueString) return false;
      // object.Equals treats two nulls as equal and a single null as unequal, so an inactive
      // message member on both sides passes this line.
      if (!object.Equals(ReturnValueGuid, other.ReturnValueGuid)) return false;
      if (!object.Equals(ReturnValueRemotePluginInfo, other.ReturnValueRemotePluginInfo)) return false;
      if (!object.Equals(ReturnValueListString, other.ReturnValueListString)) return false;
      if (!object.Equals(ReturnValueListGuid, other.ReturnValueListGuid)) return false;
      if (!object.Equals(ReturnValueListRemotePluginInfo, other.ReturnValueListRemotePluginInfo)) return false;
      if (!object.Equals(ReturnValueDictGuidType, other.ReturnValueDictGuidType)) return false;
      if (!object.Equals(ReturnValueDictGuidString, other.ReturnValueDictGuidString)) return false;
      if (ReturnValueBoolean != other.ReturnValueBoolean) return false;
      // ByteString overloads != to compare contents, so two different instances holding the same
      // bytes count as equal here.
      if (ReturnValueBytes != other.ReturnValueBytes) return false;
      if (ReturnValueInputState != other.ReturnValueInputState) return false;
      if (ReturnValueOutputState != other.ReturnValueOutputState) return false;
      if (!object.Equals(ReturnValueListImageStreamInfo, other.ReturnValueListImageStreamInfo)) return false;
      if (!object.Equals(ReturnValueGetPublicFileResult, other.ReturnValueGetPublicFileResult)) return false;
      if (!object.Equals(ReturnValuePluginInstanceDescriptor, other.ReturnValuePluginInstanceDescriptor)) return false;
      if (!object.Equals(ReturnValueCameraFeedback, other.ReturnValueCameraFeedback)) return false;
      if (!object.Equals(ReturnValueConfigUpdated, other.ReturnValueConfigUpdated)) return false;
      if (!object.Equals(ReturnAutoConfigureResult, other.ReturnAutoConfigureResult)) return false;
      if (ReturnValueUint32 != other.ReturnValueUint32) return false;
      if (!object.Equals(ReturnValueRequestModuleDataStreamReply, other.ReturnValueRequestModuleDataStreamReply)) return false;
      if (!object.Equals(ReturnValueGetExtensionSchemas, other.ReturnValueGetExtensionSchemas)) return false;
      // Needed because the getters hide unset members behind fallback values. If one message holds
      // ReturnValueBoolean false and the other holds nothing, every comparison above matches, and
      // only this case test tells the two apart.
      if (ContentCase != other.ContentCase) return false;
      // The static object.Equals accepts null on either side, so two messages without unknown
      // fields compare equal here.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and folds fields in with XOR. A field counts only when it differs from its
      // default or is the active member, which keeps the hash in line with Equals.
      int hash = 1;
      if (Status != global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success) hash ^= Status.GetHashCode();
      // An empty InfoMessage adds nothing, the same as an unset one, because Equals treats the two
      // as equal.
      if (InfoMessage.Length != 0) hash ^= InfoMessage.GetHashCode();
      if (MessageId != 0) hash ^= MessageId.GetHashCode();
      // Uses the Has test, not the value, so an explicit empty string still adds "".GetHashCode()
      // to the hash.
      if (HasReturnValueString) hash ^= ReturnValueString.GetHashCode();
      // The case test ensures that only the active member is hashed. An inactive message getter
      // returns null, and calling GetHashCode on it would throw.
      if (contentCase_ == ContentOneofCase.ReturnValueGuid) hash ^= ReturnValueGuid.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueRemotePluginInfo) hash ^= ReturnValueRemotePluginInfo.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueListString) hash ^= ReturnValueListString.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueListGuid) hash ^= ReturnValueListGuid.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueListRemotePluginInfo) hash ^= ReturnValueListRemotePluginInfo.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidType) hash ^= ReturnValueDictGuidType.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidString) hash ^= ReturnValueDictGuidString.GetHashCode();
      // An explicit false adds false.GetHashCode(), which is 0, so for this member only the case
      // number on the closing line changes the hash.
      if (HasReturnValueBoolean) hash ^= ReturnValueBoolean.GetHashCode();
      if (HasReturnValueBytes) hash ^= ReturnValueBytes.GetHashCode();
      if (HasReturnValueInputState) hash ^= ReturnValueInputState.GetHashCode();
      if (HasReturnValueOutputState) hash ^= ReturnValueOutputState.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueListImageStreamInfo) hash ^= ReturnValueListImageStreamInfo.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueGetPublicFileResult) hash ^= ReturnValueGetPublicFileResult.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValuePluginInstanceDescriptor) hash ^= ReturnValuePluginInstanceDescriptor.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueCameraFeedback) hash ^= ReturnValueCameraFeedback.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueConfigUpdated) hash ^= ReturnValueConfigUpdated.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnAutoConfigureResult) hash ^= ReturnAutoConfigureResult.GetHashCode();
      if (HasReturnValueUint32) hash ^= ReturnValueUint32.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueRequestModuleDataStreamReply) hash ^= ReturnValueRequestModuleDataStreamReply.GetHashCode();
      if (contentCase_ == ContentOneofCase.ReturnValueGetExtensionSchemas) hash ^= ReturnValueGetExtensionSchemas.GetHashCode();
      // The case number is mixed in, so an empty message and one holding ReturnValueBoolean false
      // differ. The empty one hashes to 1 ^ 0 = 1; the other to 1 ^ 0 ^ 12 = 13.
      hash ^= (int) contentCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // JsonFormatter.ToDiagnosticString gives JSON text for logs and the debugger display.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into IBufferMessage.InternalWriteTo below, so that method holds
      // the actual wire layout.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left by three, ORed with the wire type. Status is
      // field 1 as a varint, so 1<<3|0 = 8; InfoMessage is field 2, length-delimited, so 2<<3|2 =
      // 18.
      if (Status != global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success) {
        output.WriteRawTag(8);
        output.WriteEnum((int) Status);
      }
      if (InfoMessage.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(InfoMessage);
      }
      // MessageId is field 3 as a varint: 3<<3|0 = 24. Like the two fields above, it is skipped at
      // its default.
      if (MessageId != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(MessageId);
      }
      // The oneof branches are tested in field order. At most one can match, because contentCase_
      // holds a single value.
      if (HasReturnValueString) {
        output.WriteRawTag(34);
        output.WriteString(ReturnValueString);
      }
      // ReturnValueGuid is field 5, length-delimited: 5<<3|2 = 42. WriteMessage writes the
      // sub-message's length before its body.
      if (contentCase_ == ContentOneofCase.ReturnValueGuid) {
        output.WriteRawTag(42);
        output.WriteMessage(ReturnValueGuid);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueRemotePluginInfo) {
        output.WriteRawTag(50);
        output.WriteMessage(ReturnValueRemotePluginInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListString) {
        output.WriteRawTag(58);
        output.WriteMessage(ReturnValueListString);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListGuid) {
        output.WriteRawTag(66);
        output.WriteMessage(ReturnValueListGuid);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListRemotePluginInfo) {
        output.WriteRawTag(74);
        output.WriteMessage(ReturnValueListRemotePluginInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidType) {
        output.WriteRawTag(82);
        output.WriteMessage(ReturnValueDictGuidType);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidString) {
        output.WriteRawTag(90);
        output.WriteMessage(ReturnValueDictGuidString);
      }
      if (HasReturnValueBoolean) {
        // Field 12 as a varint: 12<<3 = 96, followed by a single 0 or 1 byte.
        output.WriteRawTag(96);
        output.WriteBool(ReturnValueBoolean);
      }
      if (HasReturnValueBytes) {
        output.WriteRawTag(106);
        output.WriteBytes(ReturnValueBytes);
      }
      if (HasReturnValueInputState) {
        output.WriteRawTag(112);
        // The enum is written as its int value, so a number with no name is sent as it is.
        output.WriteEnum((int) ReturnValueInputState);
      }
      if (HasReturnValueOutputState) {
        output.WriteRawTag(120);
        output.WriteEnum((int) ReturnValueOutputState);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListImageStreamInfo) {
        // Field 16, length-delimited, gives 16<<3|2 = 130, which does not fit in seven bits. The
        // tag is therefore written as the two varint bytes 130 and 1, and every field from 16 on
        // uses a two-byte tag.
        output.WriteRawTag(130, 1);
        output.WriteMessage(ReturnValueListImageStreamInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueGetPublicFileResult) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(ReturnValueGetPublicFileResult);
      }
      if (contentCase_ == ContentOneofCase.ReturnValuePluginInstanceDescriptor) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(ReturnValuePluginInstanceDescriptor);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueCameraFeedback) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(ReturnValueCameraFeedback);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueConfigUpdated) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(ReturnValueConfigUpdated);
      }
      if (contentCase_ == ContentOneofCase.ReturnAutoConfigureResult) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(ReturnAutoConfigureResult);
      }
      if (HasReturnValueUint32) {
        // Field 23 as a varint: 23<<3 = 184, sent as the two bytes 184 and 1.
        output.WriteRawTag(184, 1);
        output.WriteUInt32(ReturnValueUint32);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueRequestModuleDataStreamReply) {
        output.WriteRawTag(194, 1);
        output.WriteMessage(ReturnValueRequestModuleDataStreamReply);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueGetExtensionSchemas) {
        output.WriteRawTag(202, 1);
        output.WriteMessage(ReturnValueGetExtensionSchemas);
      }
      // Unknown fields are appended after all known ones, so their original position among the
      // known fields is not kept.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo branch for branch. The constant added before each Compute call is
      // the tag length in bytes: 1 up to field 15 and 2 from field 16. If the two methods
      // disagree, any length prefix computed from this size will not match the bytes written.
      int size = 0;
      if (Status != global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success) {
        // ComputeEnumSize gives the varint length of the value; for example, Status InternalError
        // (7) costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
      }
      if (InfoMessage.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(InfoMessage);
      }
      if (MessageId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MessageId);
      }
      if (HasReturnValueString) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ReturnValueString);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueGuid) {
        // ComputeMessageSize counts the sub-message's length prefix as well as its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueGuid);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueRemotePluginInfo) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueRemotePluginInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListString) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueListString);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListGuid) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueListGuid);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListRemotePluginInfo) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueListRemotePluginInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidType) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueDictGuidType);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueDictGuidString) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueDictGuidString);
      }
      if (HasReturnValueBoolean) {
        // A bool costs one tag byte plus one value byte, so the size is fixed and needs no Compute
        // call.
        size += 1 + 1;
      }
      if (HasReturnValueBytes) {
        // ComputeBytesSize counts the length prefix plus the bytes, so an empty ByteString still
        // costs 1 + 1.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ReturnValueBytes);
      }
      if (HasReturnValueInputState) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ReturnValueInputState);
      }
      if (HasReturnValueOutputState) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ReturnValueOutputState);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueListImageStreamInfo) {
        // 2 for the tag bytes 130 and 1, plus the sub-message's length prefix and body.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueListImageStreamInfo);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueGetPublicFileResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueGetPublicFileResult);
      }
      if (contentCase_ == ContentOneofCase.ReturnValuePluginInstanceDescriptor) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValuePluginInstanceDescriptor);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueCameraFeedback) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueCameraFeedback);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueConfigUpdated) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueConfigUpdated);
      }
      if (contentCase_ == ContentOneofCase.ReturnAutoConfigureResult) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnAutoConfigureResult);
      }
      if (HasReturnValueUint32) {
        // 2 for the tag plus the varint length of the value; 300, for example, needs two bytes, so
        // the field costs 4 in total.
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(ReturnValueUint32);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueRequestModuleDataStreamReply) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueRequestModuleDataStreamReply);
      }
      if (contentCase_ == ContentOneofCase.ReturnValueGetExtensionSchemas) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(ReturnValueGetExtensionSchemas);
      }
      if (_unknownFields != null) {
        // Adds the exact byte count of the preserved unknown fields, which InternalWriteTo appends
        // at the end.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PluginCommandReturnValue other) {
      // A null source is ignored, so this instance is left unchanged.
      if (other == null) {
        return;
      }
      // Only non-default scalars overwrite. If this Status is InternalError and the other's is
      // Success, the result stays InternalError, because Success is the default and is skipped.
      if (other.Status != global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus.Success) {
        Status = other.Status;
      }
      if (other.InfoMessage.Length != 0) {
        InfoMessage = other.InfoMessage;
      }
      if (other.MessageId != 0) {
        MessageId = other.MessageId;
      }
      // The other message's active member wins the oneof. With None on that side, no branch runs
      // and this oneof is left as it was.
      switch (other.ContentCase) {
        case ContentOneofCase.ReturnValueString:
          ReturnValueString = other.ReturnValueString;
          break;
        case ContentOneofCase.ReturnValueGuid:
          // The getter returns null both when no member is set and when a different member is
          // active. In either case the setter installs a fresh instance, which drops any other
          // member, before merging.
          if (ReturnValueGuid == null) {
            ReturnValueGuid = new global::Models.Uuid();
          }
          // When this already held a Uuid, the two are merged field by field instead of one
          // replacing the other.
          ReturnValueGuid.MergeFrom(other.ReturnValueGuid);
          break;
        case ContentOneofCase.ReturnValueRemotePluginInfo:
          if (ReturnValueRemotePluginInfo == null) {
            ReturnValueRemotePluginInfo = new global::Models.PluginLoader.RemotePluginInfo();
          }
          ReturnValueRemotePluginInfo.MergeFrom(other.ReturnValueRemotePluginInfo);
          break;
        case ContentOneofCase.ReturnValueListString:
          if (ReturnValueListString == null) {
            ReturnValueListString = new global::PluginLoader.StringListWrapper();
          }
          ReturnValueListString.MergeFrom(other.ReturnValueListString);
          break;
        case ContentOneofCase.ReturnValueListGuid:
          if (ReturnValueListGuid == null) {
            ReturnValueListGuid = new global::PluginLoader.GuidListWrapper();
          }
          ReturnValueListGuid.MergeFrom(other.ReturnValueListGuid);
          break;
        case ContentOneofCase.ReturnValueListRemotePluginInfo:
          if (ReturnValueListRemotePluginInfo == null) {
            ReturnValueListRemotePluginInfo = new global::PluginLoader.RemotePluginInfoListWrapper();
          }
          ReturnValueListRemotePluginInfo.MergeFrom(other.ReturnValueListRemotePluginInfo);
          break;
        case ContentOneofCase.ReturnValueDictGuidType:
          if (ReturnValueDictGuidType == null) {
            ReturnValueDictGuidType = new global::PluginLoader.GuidTypeDictWrapper();
          }
          ReturnValueDictGuidType.MergeFrom(other.ReturnValueDictGuidType);
          break;
        case ContentOneofCase.ReturnValueDictGuidString:
          if (ReturnValueDictGuidString == null) {
            ReturnValueDictGuidString = new global::PluginLoader.GuidStringDictWrapper();
          }
          ReturnValueDictGuidString.MergeFrom(other.ReturnValueDictGuidString);
          break;
        case ContentOneofCase.ReturnValueBoolean:
          // Non-message members are overwritten outright, replacing whatever member this held
          // before.
          ReturnValueBoolean = other.ReturnValueBoolean;
          break;
        case ContentOneofCase.ReturnValueBytes:
          // The ByteString is assigned without copying its bytes, as in the copy constructor.
          ReturnValueBytes = other.ReturnValueBytes;
          break;
        case ContentOneofCase.ReturnValueInputState:
          ReturnValueInputState = other.ReturnValueInputState;
          break;
        case ContentOneofCase.ReturnValueOutputState:
          ReturnValueOutputState = other.ReturnValueOutputState;
          break;
        case ContentOneofCase.ReturnValueListImageStreamInfo:
          if (ReturnValueListImageStreamInfo == null) {
            ReturnValueListImageStreamInfo = new global::PluginLoader.ImageStreamInfoListWrapper();
          }
          ReturnValueListImageStreamInfo.MergeFrom(other.ReturnValueListImageStreamInfo);
          break;
        case ContentOneofCase.ReturnValueGetPublicFileResult:
          if (ReturnValueGetPublicFileResult == null) {
            ReturnValueGetPublicFileResult = new global::PluginLoader.GetPublicFileResult();
          }
          ReturnValueGetPublicFileResult.MergeFrom(other.ReturnValueGetPublicFileResult);
          break;
        case ContentOneofCase.ReturnValuePluginInstanceDescriptor:
          if (ReturnValuePluginInstanceDescriptor == null) {
            ReturnValuePluginInstanceDescriptor = new global::PluginLoader.Plugins.PluginInstanceDescriptor();
          }
          ReturnValuePluginInstanceDescriptor.MergeFrom(other.ReturnValuePluginInstanceDescriptor);
          break;
        case ContentOneofCase.ReturnValueCameraFeedback:
          if (ReturnValueCameraFeedback == null) {
            ReturnValueCameraFeedback = new global::PluginLoader.ReturnValueCameraFeedback();
          }
          ReturnValueCameraFeedback.MergeFrom(other.ReturnValueCameraFeedback);
          break;
        case ContentOneofCase.ReturnValueConfigUpdated:
          if (ReturnValueConfigUpdated == null) {
            ReturnValueConfigUpdated = new global::PluginLoader.ConfigUpdated();
          }
          ReturnValueConfigUpdated.MergeFrom(other.ReturnValueConfigUpdated);
          break;
        case ContentOneofCase.ReturnAutoConfigureResult:
          if (ReturnAutoConfigureResult == null) {
            ReturnAutoConfigureResult = new global::PluginLoader.AutoConfigureResult();
          }
          ReturnAutoConfigureResult.MergeFrom(other.ReturnAutoConfigureResult);
          break;
        case ContentOneofCase.ReturnValueUint32:
          ReturnValueUint32 = other.ReturnValueUint32;
          break;
        case ContentOneofCase.ReturnValueRequestModuleDataStreamReply:
          if (ReturnValueRequestModuleDataStreamReply == null) {
            ReturnValueRequestModuleDataStreamReply = new global::PluginLoader.RequestModuleDataStreamReply();
          }
          ReturnValueRequestModuleDataStreamReply.MergeFrom(other.ReturnValueRequestModuleDataStreamReply);
          break;
        case ContentOneofCase.ReturnValueGetExtensionSchemas:
          if (ReturnValueGetExtensionSchemas == null) {
            ReturnValueGetExtensionSchemas = new global::PluginLoader.ExtensionSchemaList();
          }
          ReturnValueGetExtensionSchemas.MergeFrom(other.ReturnValueGetExtensionSchemas);
          break;
      }

      // UnknownFieldSet.MergeFrom adds the other's unknown fields to this set and returns the
      // combined set, which is stored back.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage runs InternalMergeFrom below. Existing values are kept unless the input
      // overwrites them, so parsing into a filled instance merges.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns the decoded varint, and 0 at the end of the input or the current length
      // limit, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        // Wire type 4 closes a group. Returning hands control back to whichever reader opened that
        // group.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch (tag) {
          default:
            // Unknown tags end up here. That includes known field numbers sent with an unexpected
            // wire type; for example, field 1 sent as length-delimited arrives as tag 10 and is
            // kept instead of being read.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // The cast keeps numbers with no named value as they are, so Status can hold a value
            // outside the listed names.
            Status = (global::PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus) input.ReadEnum();
            break;
          }
          case 18: {
            // When a field appears more than once, each read overwrites the previous one, so the
            // last occurrence wins.
            InfoMessage = input.ReadString();
            break;
          }
          case 24: {
            MessageId = input.ReadUInt32();
            break;
          }
          case 34: {
            ReturnValueString = input.ReadString();
            break;
          }
          case 42: {
            // A fresh Uuid is built and the current one is merged into it first when this member
            // is already active. Two occurrences of field 5 therefore combine into one value,
            // while an earlier different member is replaced by the setter.
            global::Models.Uuid subBuilder = new global::Models.Uuid();
            if (contentCase_ == ContentOneofCase.ReturnValueGuid) {
              subBuilder.MergeFrom(ReturnValueGuid);
            }
            input.ReadMessage(subBuilder);
            // Assigning through the setter sets contentCase_ along with content_, so the oneof
            // stays consistent after the read.
            ReturnValueGuid = subBuilder;
            break;
          }
          case 50: {
            global::Models.PluginLoader.RemotePluginInfo subBuilder = new global::Models.PluginLoader.RemotePluginInfo();
            if (contentCase_ == ContentOneofCase.ReturnValueRemotePluginInfo) {
              subBuilder.MergeFrom(ReturnValueRemotePluginInfo);
            }
            input.ReadMessage(subBuilder);
            ReturnValueRemotePluginInfo = subBuilder;
            break;
          }
          case 58: {
            global::PluginLoader.StringListWrapper subBuilder = new global::PluginLoader.StringListWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueListString) {
              subBuilder.MergeFrom(ReturnValueListString);
            }
            input.ReadMessage(subBuilder);
            ReturnValueListString = subBuilder;
            break;
          }
          case 66: {
            global::PluginLoader.GuidListWrapper subBuilder = new global::PluginLoader.GuidListWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueListGuid) {
              subBuilder.MergeFrom(ReturnValueListGuid);
            }
            input.ReadMessage(subBuilder);
            ReturnValueListGuid = subBuilder;
            break;
          }
          case 74: {
            global::PluginLoader.RemotePluginInfoListWrapper subBuilder = new global::PluginLoader.RemotePluginInfoListWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueListRemotePluginInfo) {
              subBuilder.MergeFrom(ReturnValueListRemotePluginInfo);
            }
            input.ReadMessage(subBuilder);
            ReturnValueListRemotePluginInfo = subBuilder;
            break;
          }
          case 82: {
            global::PluginLoader.GuidTypeDictWrapper subBuilder = new global::PluginLoader.GuidTypeDictWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueDictGuidType) {
              subBuilder.MergeFrom(ReturnValueDictGuidType);
            }
            input.ReadMessage(subBuilder);
            ReturnValueDictGuidType = subBuilder;
            break;
          }
          case 90: {
            global::PluginLoader.GuidStringDictWrapper subBuilder = new global::PluginLoader.GuidStringDictWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueDictGuidString) {
              subBuilder.MergeFrom(ReturnValueDictGuidString);
            }
            input.ReadMessage(subBuilder);
            ReturnValueDictGuidString = subBuilder;
            break;
          }
          case 96: {
            // Reading any oneof member replaces a different member read earlier in the same
            // stream; the later tag wins.
            ReturnValueBoolean = input.ReadBool();
            break;
          }
          case 106: {
            ReturnValueBytes = input.ReadBytes();
            break;
          }
          case 112: {
            // The raw int from ReadEnum is stored directly and the case is set without the typed
            // setter. The getter later casts the boxed value back to DigitalInputState.
            content_ = input.ReadEnum();
            contentCase_ = ContentOneofCase.ReturnValueInputState;
            break;
          }
          case 120: {
            content_ = input.ReadEnum();
            contentCase_ = ContentOneofCase.ReturnValueOutputState;
            break;
          }
          case 130: {
            // ReadTag gives the decoded varint, so the two bytes 130 and 1 written for field 16
            // arrive here as the single value 130, which is also 16<<3|2.
            global::PluginLoader.ImageStreamInfoListWrapper subBuilder = new global::PluginLoader.ImageStreamInfoListWrapper();
            if (contentCase_ == ContentOneofCase.ReturnValueListImageStreamInfo) {
              subBuilder.MergeFrom(ReturnValueListImageStreamInfo);
            }
            input.ReadMessage(subBuilder);
            ReturnValueListImageStreamInfo = subBuilder;
            break;
          }
          case 146: {
            // Field 18, length-delimited: 18<<3|2 = 146, the decoded value of the bytes 146 and 1
            // that InternalWriteTo writes.
            global::PluginLoader.GetPublicFileResult subBuilder = new global::PluginLoader.GetPublicFileResult();
            if (contentCase_ == ContentOneofCase.ReturnValueGetPublicFileResult) {
              subBuilder.MergeFrom(ReturnValueGetPublicFileResult);
            }
            input.ReadMessage(subBuilder);
            ReturnValueGetPublicFileResult = subBuilder;
            break;
          }
          case 154: {
            global::PluginLoader.Plugins.PluginInstanceDescriptor subBuilder = new global::PluginLoader.Plugins.PluginInstanceDescriptor();
            if (contentCase_ == ContentOneofCase.ReturnValuePluginInstanceDescriptor) {
              subBuilder.MergeFrom(ReturnValuePluginInstanceDescriptor);
            }
            input.ReadMessage(subBuilder);
            ReturnValuePluginInstanceDescriptor = subBuilder;
            break;
          }
          case 162: {
            global::PluginLoader.ReturnValueCameraFeedback subBuilder = new global::PluginLoader.ReturnValueCameraFeedback();
            if (contentCase_ == ContentOneofCase.ReturnValueCameraFeedback) {
              subBuilder.MergeFrom(ReturnValueCameraFeedback);
            }
            input.ReadMessage(subBuilder);
            ReturnValueCameraFeedback = subBuilder;
            break;
          }
          case 170: {
            global::PluginLoader.ConfigUpdated subBuilder = new global::PluginLoader.ConfigUpdated();
            if (contentCase_ == ContentOneofCase.ReturnValueConfigUpdated) {
              subBuilder.MergeFrom(ReturnValueConfigUpdated);
            }
            input.ReadMessage(subBuilder);
            ReturnValueConfigUpdated = subBuilder;
            break;
          }
          case 178: {
            global::PluginLoader.AutoConfigureResult subBuilder = new global::PluginLoader.AutoConfigureResult();
            if (contentCase_ == ContentOneofCase.ReturnAutoConfigureResult) {
              subBuilder.MergeFrom(ReturnAutoConfigureResult);
            }
            input.ReadMessage(subBuilder);
            ReturnAutoConfigureResult = subBuilder;
            break;
          }
          case 184: {
            // Tag 184 is 23<<3 with wire type 0, matching the two-byte tag InternalWriteTo emits
            // for this member.
            ReturnValueUint32 = input.ReadUInt32();
            break;
          }
          case 194: {
            global::PluginLoader.RequestModuleDataStreamReply subBuilder = new global::PluginLoader.RequestModuleDataStreamReply();
            if (contentCase_ == ContentOneofCase.ReturnValueRequestModuleDataStreamReply) {
              subBuilder.MergeFrom(ReturnValueRequestModuleDataStreamReply);
            }
            input.ReadMessage(subBuilder);
            ReturnValueRequestModuleDataStreamReply = subBuilder;
            break;
          }
          case 202: {
            global::PluginLoader.ExtensionSchemaList subBuilder = new global::PluginLoader.ExtensionSchemaList();
            if (contentCase_ == ContentOneofCase.ReturnValueGetExtensionSchemas) {
              subBuilder.MergeFrom(ReturnValueGetExtensionSchemas);
            }
            input.ReadMessage(subBuilder);
            // The last case in the switch; any larger or different tag falls through to the
            // default branch and is kept as unknown.
            ReturnValueGetExtensionSchemas = subBuilder;
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the PluginCommandReturnValue message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static class Types {
      /// <summary>
      /// Success is 0, the protobuf default, so a reply without a Status field reads as Success.
      /// The numbers are what travel on the wire: a name can change, but a value cannot without
      /// changing what the other end reads.
      /// </summary>
      public enum PluginCommandStatus {
        [pbr::OriginalName("SUCCESS")] Success = 0,
        [pbr::OriginalName("UNKNOWN_RETURN_VALUE")] UnknownReturnValue = 1,
        [pbr::OriginalName("UNKNOWN_COMMAND")] UnknownCommand = 2,
        [pbr::OriginalName("PLUGIN_INSTANCE_NOT_FOUND")] PluginInstanceNotFound = 3,
        [pbr::OriginalName("MODULE_INSTANCE_NOT_FOUND")] ModuleInstanceNotFound = 4,
        [pbr::OriginalName("MODULE_TYPE_INVALID")] ModuleTypeInvalid = 5,
        [pbr::OriginalName("SERIALIZATION_ERROR")] SerializationError = 6,
        [pbr::OriginalName("INTERNAL_ERROR")] InternalError = 7,
        [pbr::OriginalName("MISSING_HANDLER")] MissingHandler = 8,
        [pbr::OriginalName("INVALID_COMMAND_VALUE")] InvalidCommandValue = 9,
        [pbr::OriginalName("GRPC_TIMEOUT")] GrpcTimeout = 10,
        [pbr::OriginalName("GRPC_SERVER_UNAVAILABLE")] GrpcServerUnavailable = 11,
        [pbr::OriginalName("INSTANCE_ALREADY_EXISTS")] InstanceAlreadyExists = 12,
        [pbr::OriginalName("NO_CONTENT")] NoContent = 13,
        [pbr::OriginalName("DURING_REGISTRATION")] DuringRegistration = 14,
        [pbr::OriginalName("PLUGIN_LOADER_NOT_FOUND")] PluginLoaderNotFound = 15,
        [pbr::OriginalName("UNKNOWN_PLUGIN_TYPE")] UnknownPluginType = 16,
        // Names both ends of the code use, as aliases of the values above where they mean the same.
        [pbr::OriginalName("OK", PreferredAlias = false)] Ok = 0,
        /// <summary>
        /// These names share 0 with Success, so a test such as Status == Ok is true for every
        /// successful reply. PreferredAlias = false marks each of them as not the main name for its
        /// value.
        /// </summary>
        [pbr::OriginalName("OK_MESSAGE", PreferredAlias = false)] OkMessage = 0,
        [pbr::OriginalName("PCC_OK", PreferredAlias = false)] PccOk = 0,
        [pbr::OriginalName("SUCCESSFUL", PreferredAlias = false)] Successful = 0,
        [pbr::OriginalName("SUCCEEDED", PreferredAlias = false)] Succeeded = 0,
        /// <summary>
        /// Shares 3 with PluginInstanceNotFound. Both arrive as 3, so a receiver cannot tell which
        /// name the sender used.
        /// </summary>
        [pbr::OriginalName("PLUGIN_NOT_FOUND", PreferredAlias = false)] PluginNotFound = 3,
        [pbr::OriginalName("MALFORMED_RESPONSE", PreferredAlias = false)] MalformedResponse = 6,
        [pbr::OriginalName("INTERNAL_SERVER_ERROR", PreferredAlias = false)] InternalServerError = 7,
        /// <summary>
        /// Together with InternalError, six names in this enum share the value 7.
        /// </summary>
        [pbr::OriginalName("PROCESSING_ERROR", PreferredAlias = false)] ProcessingError = 7,
        [pbr::OriginalName("EXECUTION_ERROR", PreferredAlias = false)] ExecutionError = 7,
        [pbr::OriginalName("GENERIC_ERROR", PreferredAlias = false)] GenericError = 7,
        [pbr::OriginalName("ERROR", PreferredAlias = false)] Error = 7,
        [pbr::OriginalName("NOT_IMPLEMENTED", PreferredAlias = false)] NotImplemented = 8,
        [pbr::OriginalName("MISSING_IMPLEMENTATION", PreferredAlias = false)] MissingImplementation = 8,
        /// <summary>
        /// InvalidCommandValue and the four aliases here all carry 9, so code that switches on the
        /// enum cannot list more than one of these names as separate cases.
        /// </summary>
        [pbr::OriginalName("BAD_REQUEST", PreferredAlias = false)] BadRequest = 9,
        [pbr::OriginalName("BAD_PARAMETERS", PreferredAlias = false)] BadParameters = 9,
        [pbr::OriginalName("INVALID_PARAMETERS", PreferredAlias = false)] InvalidParameters = 9,
        [pbr::OriginalName("NOT_VALID", PreferredAlias = false)] NotValid = 9,
        [pbr::OriginalName("COMMAND_TIMED_OUT", PreferredAlias = false)] CommandTimedOut = 10,
        [pbr::OriginalName("CONNECTION_ERROR", PreferredAlias = false)] ConnectionError = 11,
        [pbr::OriginalName("PLUGIN_INSTANCE_PRESENT", PreferredAlias = false)] PluginInstancePresent = 12,
        [pbr::OriginalName("RESULT_DATA_EXISTS", PreferredAlias = false)] ResultDataExists = 12,
        /// <summary>
        /// NoContent and three aliases here share 13, so a "not found" for a path, a property or
        /// result data looks the same on the wire.
        /// </summary>
        [pbr::OriginalName("RESULT_DATA_NOT_FOUND", PreferredAlias = false)] ResultDataNotFound = 13,
        [pbr::OriginalName("PATH_NOT_FOUND", PreferredAlias = false)] PathNotFound = 13,
        [pbr::OriginalName("PROPERTY_NOT_FOUND", PreferredAlias = false)] PropertyNotFound = 13,
        /// <summary>
        /// Shares 15 with PluginLoaderNotFound.
        /// </summary>
        [pbr::OriginalName("PLUGIN_LOADER_NOT_CONNECTED", PreferredAlias = false)] PluginLoaderNotConnected = 15,
        /// <summary>
        /// 17 is a separate value, not an alias. It is the only number above 16 and the only later
        /// entry without PreferredAlias.
        /// </summary>
        [pbr::OriginalName("PLUGIN_NOT_CONNECTED")] PluginNotConnected = 17,
      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
